/*
 * Polls a set of sensor controls over one shared serial port, decodes each 32-bit reading, shows
 * it as a distance in millimetres, plots it over time and exports it to Excel. The constructor
 * sets up the port and shows a connection dialog before building the chart. The start button
 * launches a background loop that repeatedly awaits AddData. AddData sends a query to each online
 * sensor under serialPortLock, reads a 9-byte reply, and passes the value to the UI thread to
 * update the sensor's text, its capped history lists and the chart. The stop button clears run to
 * end the loop, and RunToControl locks or unlocks the settings controls around polling. The chart
 * uses custom drag-pan, wheel-zoom and an optional crosshair readout, and SensorCommonSet rewrites
 * baud rate or parity on every sensor and then reopens the port to match.
 */
using OfficeOpenXml;
using PointLaserUserSoftware.Controls;
using PointLaserUserSoftware.Utils;
using ScottPlot;
using ScottPlot.WinForms;
using Sunny.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace PointLaserUserSoftware
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// The single port shared by polling, manual reads and the common-settings writes; AddData
        /// guards its send, wait and read sequence for each sensor with serialPortLock.
        /// </summary>
        private SerialPort serialPort;
        /// <summary>
        /// Loop flag for the background polling task, set by the start button and cleared by the
        /// stop button; the loop checks it only between passes, so a pass already running finishes
        /// first.
        /// </summary>
        private bool run;
        private DateTime earlyTime;
        private bool ShowLink;
        private double tempLOWER;
        private double d1;
        private double d2;
        private double tempUP;
        /// <summary>
        /// Its SensorSet values are divided by dividend and copied into the ID, offset and limit
        /// boxes when polling starts.
        /// </summary>
        public SensorControl CurrentSensorControl;
        /// <summary>
        /// Per-read timeout flag: AddData clears it before reading a reply and tests it after every
        /// ReadPortData call, abandoning the frame on the first true, so a stale true from an
        /// earlier sensor must not survive into a new read.
        /// </summary>
        private bool timeOut;

        private IContainer components;
        private UIPanel uiPanel1;
        private UIPanel uiPanel3;
        private UIButton uiButton1;
        private UIButton uiButton4;
        private UIButton uiButton3;
        private UIButton uiButton2;
        private UIComboBox GZMSBox;
        private UIComboBox CKCBBox;
        private UILabel uiLabel1;
        private UIComboBox JCSCBox;
        private UIButton uiButton5;
        private FlowLayoutPanel flowLayoutPanel1;
        private UITextBox IPBox;
        private UILabel uiLabel5;
        private UILabel uiLabel2;
        private UILabel uiLabel4;
        private UIComboBox MNXZBox;
        private UILabel uiLabel3;
        private UILabel uiLabel8;
        private UIComboBox TIMERBox;
        private UILabel uiLabel7;
        private UIComboBox SCDSBox;
        private UILabel uiLabel6;
        private UIComboBox WBSRBox;
        private UILabel uiLabel10;
        private UIComboBox BCBox;
        private UILabel uiLabel9;
        private UIComboBox XSMSBox;
        private UITextBox LOWERLIMITBox;
        private UILabel uiLabel16;
        private UITextBox UPLIMITBox;
        private UILabel uiLabel15;
        private UITextBox ZEROBox;
        private UILabel uiLabel14;
        private UITextBox YCBox;
        private UILabel uiLabel13;
        private UILabel uiLabel12;
        private UIComboBox SCXZBox;
        private UILabel uiLabel11;
        private UIComboBox XPXZBox;
        private UISymbolButton ipBtn;
        private UISymbolButton lowlimitBtn;
        private UISymbolButton uplimitBtn;
        private UISymbolButton ycBtn;
        private UIButton uiButton6;
        private UIButton uiButton7;
        private UILabel uiLabel17;
        private UIComboBox uiComboBox1;
        private UIPanel uiPanel2;
        private UIPanel uiPanel4;
        private UIPanel uiPanel5;
        private UIPanel ChartPanel;
        private UIPanel uiPanel6;
        private UIPanel uiPanel7;
        private UIPanel uiPanel8;
        private UILabel dataXYBox;
        private UIPanel uiPanel9;
        private UICheckBox dataFollowBox;
        private UISymbolButton uiSymbolButton2;
        private UISymbolButton uiSymbolButton1;
        private UILabel uiLabel20;
        private UILabel uiLabel19;
        private UILabel uiLabel18;
        private UILabel uiLabel21;
        private UICheckBox CrossCheckBox;
        private UIButton uiButton8;
        private UILabel tipLabel;
        private UIButton uiButton9;
        private UIButton uiButton10;
        private UILabel uiLabel22;
        private UIButton uiButton11;
        private UIComboBox uiComboBox2;
        private UILabel uiLabel24;

        /// <summary>
        /// Held by AddData for a sensor's whole send, wait and read sequence, so no other exchange
        /// that takes the same lock can put bytes on the port in between.
        /// </summary>
        private readonly object serialPortLock = new object();
        /// <summary>
        /// Online map keyed by sensor ID; AddData polls only sensors whose ID is present with the
        /// value true, so an ID that is absent or false is skipped on every pass.
        /// </summary>
        private Dictionary<byte, bool> sensorOnlineStatus = new Dictionary<byte, bool>();
        private DateTime lastStatusCheckTime = DateTime.Now;

        /// <summary>
        /// The port gets defaults of COM5, 9600 baud, 8 data bits, no parity, one stop bit and a 64
        /// KiB read buffer. The modal LinkPortWin then receives this same SerialPort object, and
        /// the constructor waits for the dialog to close before it selects the first display mode
        /// and sets up the text boxes and the chart.
        /// </summary>
        public Form1()
        {
            InitializeComponent();

            serialPort = new SerialPort();

            serialPort.PortName = "COM5"; 
            serialPort.BaudRate = 9600; // 波特率，根据需要进行更改
            serialPort.Parity = Parity.None; // 校验位
            serialPort.DataBits = 8; // 数据位
            serialPort.StopBits = StopBits.One; // 停止位
            serialPort.ReadBufferSize = 65536;

            TopLevel = true;
            LinkPortWin linkPortWin = new LinkPortWin(serialPort);
            linkPortWin.ShowDialog();
            uiComboBox1.SelectedIndex = 0;
            InitTextBox();
            InitChart();
        }
        /// <summary>
        /// Created with the form but placed on ChartPanel only in InitChart, which also wires all
        /// of its mouse handlers.
        /// </summary>
        readonly FormsPlot plot = new FormsPlot()
        {
            Dock = DockStyle.Fill,           
        };
        bool ReadTime = true;
        /// <summary>
        /// Time the last polling pass started, in Unix milliseconds; the polling loop starts a new
        /// pass only when more than timeSpan has passed since then.
        /// </summary>
        long timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        /// <summary>
        /// Milliseconds between polling passes, also used for the follow window: 60 × (100 /
        /// 1000.0) gives a visible X range of 6 seconds.
        /// </summary>
        int timeSpan = 100;
        bool updateSet = true;
        /// <summary>
        /// Created hidden at (0, 0) in InitChart and moved to the mouse position on each move while
        /// the cross checkbox is ticked.
        /// </summary>
        private ScottPlot.Plottables.Crosshair Crosshair;
        /// <summary>
        /// Converts the pixel position to plot coordinates. X is an OLE Automation date because the
        /// series plot DateTime values, so FromOADate recovers the time shown in the readout.
        /// </summary>
        private void formsPlot1_MouseMove(object sender, MouseEventArgs e)
        {
            if (CrossCheckBox.Checked == true)
            {
                Coordinates mouseCoordinates = plot.Plot.GetCoordinates(e.X, e.Y);
                double x = mouseCoordinates.X;
                double y = mouseCoordinates.Y;
                Crosshair.X = x;
                Crosshair.Y = y;
                // Outside the data area the coordinates can be NaN; the crosshair is still moved,
                // but the readout is blanked and the method returns before ShowCrosshair, so no
                // refresh happens on that move.
                if (double.IsNaN(x) || double.IsNaN(y))
                {
                    dataXYBox.Text = "";
                    return;
                }

                DateTime dataTime = DateTime.FromOADate(mouseCoordinates.X);
                dataXYBox.Text = "时间：" + $"{dataTime.ToString("HH:mm:ss.fff")} - 距离：{y:0.00000}";

            }
            else
            {               
                dataXYBox.Text = "";                              
            }
            ShowCrosshair();             
              
        }
        private void CrossCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            ShowCrosshair();
        }


        private void formsPlot1_MouseEnter(object sender, EventArgs e)
        {
            ShowCrosshair();
        }
        /// <summary>
        /// Grid and crosshair are shown one at a time: ticking the box shows the crosshair and
        /// hides the grid, and unticking it reverses both; each path ends with a refresh.
        /// </summary>
        private void ShowCrosshair()
        {
            if (CrossCheckBox.Checked == true)
            {
                Crosshair.IsVisible = true;
                plot.Plot.HideGrid();
            }
            else
            {               
                Crosshair.IsVisible = false;       
                plot.Plot.ShowGrid();
            }
            plot.Refresh();
        }

        /// <summary>
        /// Leaving the plot hides the crosshair without changing the checkbox or the grid, so
        /// re-entering the plot restores it through ShowCrosshair.
        /// </summary>
        private void formsPlot1_MouseLeave(object sender, EventArgs e)
        {
            Crosshair.IsVisible = false;
            plot.Refresh();
        }
        /// <summary>
        /// Attaches CustomFormatter to the bottom DateTime tick generator so tick labels show time
        /// of day with milliseconds, then replaces the built-in mouse interaction with the handlers
        /// below.
        /// </summary>
        private void InitChart()
        {
             
            ((ScottPlot.TickGenerators.DateTimeAutomatic)plot.Plot.Axes.DateTimeTicksBottom().TickGenerator).LabelFormatter = CustomFormatter;
            plot.MouseEnter += formsPlot1_MouseEnter;
            plot.MouseLeave += formsPlot1_MouseLeave;
            plot.MouseMove += formsPlot1_MouseMove;

            // The context menu and every default user action response are cleared, so the plot's
            // own pan and zoom cannot compete with Plot_MouseWheel and Plot_MouseDrag.
            plot.Menu.Clear();       
            plot.UserInputProcessor.UserActionResponses.Clear(); // 清除所有交互事件  
            plot.MouseWheel += Plot_MouseWheel;     
             
            plot.MouseDown += Plot_MouseDown;   
            plot.MouseUp += Plot_MouseUp;       
            // MouseMove now has two subscribers, the crosshair readout and the drag pan, and both
            // run on each move.
            plot.MouseMove += Plot_MouseDrag;          

            plot.Plot.ShowLegend();    

            // The crosshair must exist before any mouse event arrives, because every mouse handler
            // above uses it.
            Crosshair = plot.Plot.Add.Crosshair(0, 0);
            Crosshair.IsVisible = false;

            ChartPanel.Controls.Add(plot);
        }


        /// <summary>
        /// Pixel X of the last drag position; it is updated on every drag step, so each move shifts
        /// the axis only by the distance moved since the previous event.
        /// </summary>
        int dragStartX;
        bool isDragging = false;
        private void Plot_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                isDragging = true;
                dragStartX = e.X;
            }
        }

        private void Plot_MouseUp(object sender, MouseEventArgs e)
        {            
            isDragging = false;
        }
        /// <summary>
        /// Pans the X axis in proportion to the plot's width. With a 10-unit X span on a 500-pixel
        /// plot, dragging 50 pixels left gives deltaX 50 and raises both limits by 1 unit, so the
        /// view follows the mouse.
        /// </summary>
        private void Plot_MouseDrag(object sender, MouseEventArgs e)
        {
            if (isDragging)
            {
                int deltaX = dragStartX - e.X;
                double moveRange = (deltaX * plot.Plot.Axes.Bottom.Range.Span / plot.Width);
                plot.Plot.Axes.Bottom.Min = plot.Plot.Axes.Bottom.Min + moveRange;
                plot.Plot.Axes.Bottom.Max = plot.Plot.Axes.Bottom.Max + moveRange;
                dragStartX = e.X;
                plot.Refresh();
            }
        }

        /// <summary>
        /// Rescales only the X axis, by 0.8 or 1.2 depending on wheel direction; the Y factor of 1
        /// leaves the vertical range unchanged.
        /// </summary>
        private void Plot_MouseWheel(object sender, MouseEventArgs e)
        {
            double scaleFactor = e.Delta > 0 ? 0.8 : 1.2;
            plot.Plot.Axes.Zoom(scaleFactor, 1);
            plot.Refresh();
        }
        /// <summary>
        /// Adds a DateTime scatter series for one sensor and labels it in the legend as "No."
        /// followed by its id.
        /// </summary>
        ScottPlot.Plottables.Scatter AddLine(List<DateTime> DataX, List<double> DataY, int id)
        {
            // 添加线
            ScottPlot.Plottables.Scatter line = plot.Plot.Add.Scatter(DataX, DataY);
            line.LegendText = "No." + id.ToString();
            return line;
        }
        /// <summary>
        /// Formats tick labels as hours, minutes, seconds and milliseconds, with no date part.
        /// </summary>
        static string CustomFormatter(DateTime dt)
        {
            return dt.ToString("HH:mm:ss.fff");
        }

       
        /// <summary>
        /// Clears ReadTime and fits both axes to all plotted data.
        /// </summary>
        private void uiSymbolButton1_Click(object sender, EventArgs e)
        {
            ReadTime = false;
            plot.Plot.Axes.AutoScale();
            plot.Refresh();
        }

        /// <summary>
        /// Ticks the follow checkbox, so the next successful reading moves the X range back to the
        /// latest 6 seconds; only Y is rescaled here.
        /// </summary>
        private void uiSymbolButton2_Click(object sender, EventArgs e)
        {
            ReadTime = true;
            dataFollowBox.Checked = true;     
            plot.Plot.Axes.AutoScaleY();
            plot.Refresh();
        }
        /// <summary>
        /// Forces a garbage collection, then kills every process named EXCEL whose start time falls
        /// within the last 5 seconds; older Excel instances are left running.
        /// </summary>
        private static void KillExcelProcess()
        {
            GC.Collect();
            Process[] procs = Process.GetProcessesByName("EXCEL");
            foreach (Process p in procs)
            {
                if (p.StartTime >= DateTime.Now.AddSeconds(-5d))
                {
                    p.Kill();
                }
            }
        }
        /// <summary>
        /// Builds one worksheet in memory with two columns per sensor, in panel order: sensor 1
        /// uses columns 1 and 2, sensor 2 uses columns 3 and 4. Each pair has a "时间" header and the
        /// sensor name, with data from row 2 onward taken from ExcelX and ExcelY, which AddData
        /// caps at 2000 entries each.
        /// </summary>
        private void uiButton8_Click(object sender, EventArgs e)
        {
           
            using (ExcelPackage pck = new ExcelPackage())
            {
              
                // 添加工作表
                var worksheet = pck.Workbook.Worksheets.Add("数据");
                var colIndex = 1;
                // 写入数据
                foreach (SensorControl sensor in flowLayoutPanel1.Controls)
                {
                    worksheet.Cells[1, colIndex].Value = "时间";
                    worksheet.Column(colIndex).Width = 40;
                    worksheet.Cells[1, colIndex + 1].Value = sensor.SensorName;
                    worksheet.Column(colIndex + 1).Width = 20;
                    // The loop bound is ExcelX.Count, and ExcelY is read with the same index,
                    // which relies on AddData always appending to both lists together.
                    for (int i = 0; i < sensor.ExcelX.Count; i++)
                    {
                        worksheet.Cells[i + 2, colIndex].Value = sensor.ExcelX[i];
                        worksheet.Cells[i + 2, colIndex + 1].Value = sensor.ExcelY[i];
                    }
                    colIndex = colIndex + 2;
                }
                // The workbook is built before the dialog opens, so cancelling simply discards it
                // and nothing is written to disk.
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.Filter = "Excel 文件(*.xlsx)|*.xlsx";
                if (saveFileDialog.ShowDialog() == DialogResult.OK) // 点击保存
                {
                    FileInfo file = new FileInfo(saveFileDialog.FileName);
                    // Only exceptions whose message contains "Error saving file" are caught and
                    // reported as the file being in use; any other exception propagates out of the
                    // handler.
                    try
                    {
                        pck.SaveAs(file);
                        ShowMessage("导出成功！");
                    }
                    catch (Exception error) when (error.Message.Contains("Error saving file"))
                    {
                        ShowMessage("导出失败，该文件被占用");
                    }

                }
            }
            // Runs whether the file was saved, cancelled or failed.
            KillExcelProcess();

        }

        /// <summary>
        /// With an empty sensor panel this only shows a message. Otherwise it locks the settings
        /// controls, fills the boxes from CurrentSensorControl and starts the polling loop.
        /// </summary>
        private void uiButton2_Click(object sender, EventArgs e)
        {
            run = true;
            if (flowLayoutPanel1.Controls.Count == 0)
            {
                ShowMessage("暂无传感器！");
                return;
            }
        
            RunToControl(false);
            // Stored settings are integers scaled by dividend; with yc_value 150 and dividend 100,
            // the box shows 1.5.
            YCBox.DoubleValue = CurrentSensorControl.SensorSet.yc_value / (double)CurrentSensorControl.SensorSet.dividend;
            UPLIMITBox.DoubleValue = CurrentSensorControl.SensorSet.up_limit_value / (double)CurrentSensorControl.SensorSet.dividend;
            LOWERLIMITBox.DoubleValue = CurrentSensorControl.SensorSet.lower_limit_value / (double)CurrentSensorControl.SensorSet.dividend;
            IPBox.IntValue = CurrentSensorControl.SensorSet.id;

            // The polling loop runs off the UI thread until run is cleared by the stop button. Each
            // pass is awaited, so one pass over the sensors ends before the next begins.
            Task.Run(async () =>
            {
                while (run)
                {
                    if (flowLayoutPanel1.Controls.Count == 0)
                    {
                        ShowMessage("暂无传感器！");
                        return;
                    }
                    if (!run)
                    {
                        return;
                    }
                    // The loop spins without sleeping and starts a pass only after more than
                    // timeSpan (100 ms). Each online sensor costs at least 400 ms of waits inside
                    // AddData, so this gate matters mainly when no sensor is online and a pass
                    // returns at once.
                    if (DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - timestamp > timeSpan)
                    {
                        timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                        await AddData();
                    }
                }
            });
        }
        /// <summary>
        /// Enables or disables the settings boxes and buttons together; the four symbol buttons for
        /// ID, offset and limits are set to disabled whatever the status.
        /// </summary>
        private void RunToControl(bool status)
        {
            IPBox.Enabled = status;
            GZMSBox.Enabled = status;
            CKCBBox.Enabled = status;
            JCSCBox.Enabled = status;
            WBSRBox.Enabled = status;
            SCDSBox.Enabled = status;
            TIMERBox.Enabled = status;
            XSMSBox.Enabled = status;
            BCBox.Enabled = status;
            XPXZBox.Enabled = status;
            YCBox.Enabled = status;
            uiButton6.Enabled = status;
            UPLIMITBox.Enabled = status;
            LOWERLIMITBox.Enabled = status;
            uiButton4.Enabled = status;
            uiButton2.Enabled = status;
            uiButton1.Enabled = status;
            uiButton5.Enabled = status;
            uiButton7.Enabled = status;
            uiButton8.Enabled = status;
            uiButton10.Enabled = status;
            uiButton9.Enabled = status;
            uiButton11.Enabled = status;

            ipBtn.Enabled = false;
            ycBtn.Enabled = false;
            uplimitBtn.Enabled = false;
            lowlimitBtn.Enabled = false;
        }

        /// <summary>
        /// Clears run, so the loop ends after the pass in progress, and re-enables the settings
        /// controls immediately.
        /// </summary>
        private void uiButton3_Click(object sender, EventArgs e)
        {
            run = false;
            RunToControl(true);
        }
        /// <summary>
        /// One polling pass. It first takes a snapshot of the online sensors in the panel, then
        /// runs a locked send, wait and read sequence for each one, and on success hands the
        /// decoded value to the UI thread to update the text, history lists and chart.
        /// </summary>
        private async Task AddData()
        {
            // 先获取在线传感器列表
            List<SensorControl> sensorsToProcess = new List<SensorControl>();
            foreach (SensorControl c in flowLayoutPanel1.Controls)
            {
                byte sensorId = c.SensorSet.id;
                if (sensorOnlineStatus.ContainsKey(sensorId) && sensorOnlineStatus[sensorId])
                {
                    sensorsToProcess.Add(c);
                }
            }
            
            // 顺序处理每个传感器
            foreach (SensorControl c in sensorsToProcess)
            {
                // For each sensor, a failed send marks it offline and moves on, while a timed-out
                // read leaves its status unchanged and moves on. Both paths use continue, which
                // releases the lock and skips the 200 ms delay further down.
                try
                {
                    Debug.WriteLine($"开始处理传感器 {c.SensorSet.id}");
                    bool processingSuccess = false;
                    
                    lock (serialPortLock)
                    {
                        try
                        {
                            timeOut = false;
                            // Leftover bytes from an earlier reply are dropped, so the 9 bytes
                            // read next start at this sensor's answer.
                            serialPort.DiscardInBuffer();
                            if (!SendQueryCommandById(0, 2, c.SensorSet.id))
                            {
                                Debug.WriteLine($"发送命令到传感器 {c.SensorSet.id} 失败");
                                c.Status = false;
                                continue;
                            }
                            // The 200 ms wait after sending gives the sensor time to reply before
                            // any bytes are read.
                            Thread.Sleep(200);

                            byte[] resByte = new byte[9];
                            bool readSuccess = true;
                            for (int i = 0; i < resByte.Length; i++)
                            {
                                byte b = ReadPortData();
                                if (timeOut)
                                {
                                    Debug.WriteLine($"读取第 {i} 个字节时超时");
                                    readSuccess = false;
                                    break;
                                }
                                resByte[i] = b;
                            }
                            if (!readSuccess)
                            {
                                Debug.WriteLine($"传感器 {c.SensorSet.id} 读取失败");
                                continue;
                            }

                            c.Status = true;
                            // Reply bytes 3 to 6 hold a big-endian 32-bit value. They are reversed
                            // into the order BitConverter expects on a little-endian machine, so
                            // bytes 00 01 86 A0 give 100000.
                            c.data = BitConverter.ToUInt32(
                                new byte[] { resByte[6], resByte[5], resByte[4], resByte[3] }, 0);
                            Debug.WriteLine($"传感器id: {c.SensorSet.id}, 数据：{c.data}");
                            processingSuccess = true;
                        }
                        catch (Exception ex)
                        {
                            Debug.WriteLine($"处理传感器 {c.SensorSet.id} 异常: {ex.Message}");
                        }
                    } // 释放锁 发送命令执行时 不能有其他请求
                    // Display and chart updates run through Invoke on the UI thread after the lock
                    // is released, so the port is free while the form redraws; the 200 ms delay
                    // then spaces out requests to successive sensors.
                    if (processingSuccess)
                    {
                        // 把UI处理进行拷贝
                        Invoke(new Action(() =>
                        {
                            try
                            {
                                // Distance is the formatted text for the chosen display mode,
                                // while DataY stores the plain value divided by dividend, so the
                                // chart does not depend on the display mode.
                                c.Distance = DataProcess(c, uiComboBox1.SelectedItem.ToString());
                                DateTime now = DateTime.Now;
                                c.ExcelX.Add(now.ToString("yyyy-MM-dd HH:mm:ss.fff"));
                                c.ExcelY.Add(c.Distance);
                                // Both Excel lists are capped at 2000 entries and both chart lists
                                // at 1000. Once a list exceeds its cap, the oldest entry is
                                // removed, so the 2001st reading drops the first Excel row.
                                if (c.ExcelX.Count > 2000 || c.ExcelY.Count > 2000)
                                {
                                    c.ExcelX.RemoveAt(0);
                                    c.ExcelY.RemoveAt(0);
                                }
                                c.DataX.Add(now);
                                c.DataY.Add(c.data / (double)c.SensorSet.dividend);
                                if (c.DataX.Count > 1000 || c.DataY.Count > 1000)
                                {
                                    c.DataX.RemoveAt(0);
                                    c.DataY.RemoveAt(0);
                                }
                                // Follow mode fixes the X range to the last 60 polling intervals
                                // ending now, which is 6 seconds at 100 ms; otherwise X is fitted
                                // to all data. Y is refitted on every update.
                                if (dataFollowBox.Checked == true)
                                {
                                    double span = (60 * (timeSpan / 1000.0));
                                    double x2 = DateTime.Now.ToOADate();
                                    double x1 = DateTime.Now.AddSeconds(-span).ToOADate();

                                    plot.Plot.Axes.SetLimitsX(x1, x2);
                                }
                                else
                                {
                                    plot.Plot.Axes.AutoScaleX();
                                }
                                plot.Plot.Axes.AutoScaleY();
                                plot.Refresh();
                            }
                            catch (Exception ex)
                            {
                                Debug.WriteLine($"数据处理或UI更新异常: {ex.Message}");
                            }
                        }));
                    }
                    
                    // 添加小延时确保设备通信稳定
                    await Task.Delay(200);
                }
                catch (Exception ex)
                {
                    Debug.WriteLine($"处理传感器整体异常: {ex.Message}");
                }
            }
        }

        /// <summary>
        /// Runs a single polling pass without awaiting it, so the handler returns while the pass is
        /// still running.
        /// </summary>
        private void uiButton4_Click(object sender, EventArgs e)
        {
            if (flowLayoutPanel1.Controls.Count == 0)
            {
                ShowMessage("暂无传感器！");
                return;
            }          
            AddData();
        }   
        /// <summary>
        /// Writes a new baud rate, a new parity, or both to every sensor in the panel; an index of
        /// -1 skips that part. Each frame gets a CRC from PortDataUtil and is followed by a 50 ms
        /// wait and a check of the reply against the frame's first six bytes plus their CRC.
        /// </summary>
        private void SensorCommonSet(int BaudRate, Parity parity,int BaudRateIndex, int parityIndex)
        {
            if (BaudRateIndex != -1)
            {
                foreach (SensorControl c in flowLayoutPanel1.Controls)
                {
                    
                    // The frame holds the sensor id, function 0x10, start register 0x000E, a count
                    // of 2 registers and 4 data bytes; the bytes from IntToByte go into positions
                    // 7 to 10 in reverse order.
                    byte[] BaudRateByte = PortDataUtil.IntToByte(BaudRate);
                    byte[] sendByte = new byte[] { 0x00, 0x10, 0x00, 0x0E, 0x00, 0x02, 0x04, 0x00, 0x00, 0x00, 0x00 };
                    sendByte[0] = c.SensorSet.id;
                    sendByte[7] = BaudRateByte[3];
                    sendByte[8] = BaudRateByte[2];
                    sendByte[9] = BaudRateByte[1];
                    sendByte[10] = BaudRateByte[0];
                    if (!SendData(PortDataUtil.GenerateCRC(sendByte)))
                    {
                        return;
                    }
                    Thread.Sleep(50);
                    byte[] resByte = new byte[] { 0x00, 0x10, 0x00, 0x0E, 0x00, 0x02 };
                    resByte[0] = c.SensorSet.id;
                    ValidateResByte(PortDataUtil.GenerateCRC(resByte));
                }           
                // Once all sensors have been sent the new baud rate, the port is closed and
                // reopened at that rate to match them. A send failure returns before this point,
                // leaving the port at the old rate and skipping the final call below.
                if (serialPort != null && serialPort.IsOpen)
                {
                    serialPort.Close();
                }
                try
                {
                    serialPort.BaudRate = BaudRate;
                    serialPort.Open();
                }
                catch (Exception ex)
                {
                    ShowMessage("无法打开串口：" + ex.Message);
                }
         
            }
            if (parityIndex != -1)
            {
                foreach (SensorControl c in flowLayoutPanel1.Controls)
                {                  

                    // The parity frame writes one register at 0x000F with two data bytes. The high
                    // byte stays 0 and the low byte is the parity index passed in, so that index
                    // is the code the sensor receives.
                    byte[] sendByte = new byte[] { 0x00, 0x10, 0x00, 0x0F, 0x00, 0x01, 0x02, 0x00, 0x00 };
                    sendByte[0] = c.SensorSet.id;                 
                    sendByte[8] = (Byte)parityIndex;
                    if (!SendData(PortDataUtil.GenerateCRC(sendByte)))
                    {
                        return;
                    }
                    Thread.Sleep(50);
                    byte[] resByte = new byte[] { 0x00, 0x10, 0x00, 0x0F, 0x00, 0x01 };
                    resByte[0] = c.SensorSet.id;
                    ValidateResByte(PortDataUtil.GenerateCRC(resByte));
                }
                if (serialPort != null && serialPort.IsOpen)
                {
                    serialPort.Close();
                }
                try
                {
                    serialPort.Parity = parity;
                    serialPort.Open();
                }
                catch (Exception ex)
                {
                    ShowMessage("无法打开串口：" + ex.Message);
                }
              
            }
            // Reached only when no send failed; it calls the uiButton5 handler directly.
            uiButton5_Click(new object(), new EventArgs());
        }

        /// <summary>
        /// Opens the common settings window only if ValidateSerialPort passes. The window receives
        /// the port's current baud rate and parity, with SensorCommonSet as the callback that
        /// applies the choices.
        /// </summary>
        private void uiButton7_Click(object sender, EventArgs e)
        {
            if (!ValidateSerialPort())
            {           
                return;
            }
            CommonSetWin commonSetWin = new CommonSetWin(serialPort.BaudRate,serialPort.Parity, SensorCommonSet);
            commonSetWin.ShowDialog();
        }


        /// <summary>
        /// Formats a sensor's last raw reading for the mode name chosen in uiComboBox1. A value of
        /// -1 gives an empty string, and unknown mode names fall back to the value divided by
        /// dividend with two decimals and "mm". For example, data 12345 with dividend 100 gives
        /// "123.45mm" in "实际距离" mode.
        /// </summary>
        private static string DataProcess(SensorControl c, string select)
        {

            double distance = c.data;

            string formatFlag = "F2";
            if (distance == -1)
            {
                return "";
            }
            switch (select)
            {
                case "实际距离":
                  return  (distance / c.SensorSet.dividend).ToString(formatFlag) + "mm";                   
                // Converts the scaled value to a 32-bit float and writes its bytes from last to
                // first with no separators; on a little-endian machine, 1.0 yields "3F800000".
                case "十六进制":
                    var bytes =  BitConverter.GetBytes((float)(distance / c.SensorSet.dividend));
                    string result = "";
                    for (int i = bytes.Length - 1; i >= 0; i--)
                    {
                        result += BitConverter.ToString(new byte[] { bytes[i] });
                    }
                    return result;
                case "显示距离":
                    string data;
                    // Depends on XSMS_mode. Mode 0 subtracts zero_value, mode 1 subtracts the
                    // reading and zero_value from (startVal + endVal) × dividend / 100, mode 2
                    // subtracts startVal × dividend / 100, and mode 3 or any other value shows the
                    // plain scaled reading. In mode 0, data 5000 with zero_value 1000 and dividend
                    // 100 gives "40.00mm".
                    switch (c.SensorSet.XSMS_mode)
                    {
                        case 0://自定义
                            data = ((distance - c.SensorSet.zero_value) / c.SensorSet.dividend).ToString(formatFlag) + "mm";
                            break;
                        case 1://基准面
                            data = (((c.SensorSet.startVal + c.SensorSet.endVal) * c.SensorSet.dividend / 100 - distance - c.SensorSet.zero_value) / c.SensorSet.dividend).ToString(formatFlag) + "mm";
                            break;
                        case 2://运动范围
                            data = ((distance - (c.SensorSet.startVal) * c.SensorSet.dividend / 100) / c.SensorSet.dividend).ToString(formatFlag) + "mm";
                            break;
                        case 3://仅用于网络显示
                            data = (distance / c.SensorSet.dividend).ToString(formatFlag) + "mm";
                            break;
                        default:
                            data = (distance / c.SensorSet.dividend).ToString(formatFlag) + "mm";
                            break;
                    }
                    return data;
                default:
                    return (distance / c.SensorSet.dividend).ToString(formatFlag) + "mm";
            }
         
        }
        /// <summary>
        /// A range index of 5 or higher switches the zero, limit and offset boxes to one decimal
        /// place; lower indexes use two.
        /// </summary>
        private void RangeSet()
        {
            if (uiComboBox2.SelectedIndex >= 5)
            {
                ZEROBox.DecimalPlaces = 1;
                UPLIMITBox.DecimalPlaces = 1;
                LOWERLIMITBox.DecimalPlaces = 1;
                YCBox.DecimalPlaces = 1;
            }
            else
            {
                ZEROBox.DecimalPlaces = 2;
                UPLIMITBox.DecimalPlaces = 2;
                LOWERLIMITBox.DecimalPlaces = 2;
                YCBox.DecimalPlaces = 2;
            }
        }


        /// <summary>
        /// Reformats every sensor's Distance for the newly chosen mode from its stored raw data,
        /// without a new read.
        /// </summary>
        private void uiComboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {                 
            foreach (SensorControl c in flowLayoutPanel1.Controls)
            {
                c.Distance = DataProcess(c, uiComboBox1.SelectedItem.ToString());            
            }
        }

        /// <summary>
        /// Reopens the connection dialog on the shared port with ShowLink set while it is open,
        /// then selects the first sensor, if there is one, through Sensor_Click with false.
        /// </summary>
        private void uiButton1_Click(object sender, EventArgs e)
        {
            LinkPortWin linkPortWin = new LinkPortWin(serialPort);
            ShowLink = true;
            linkPortWin.ShowDialog();
            if (flowLayoutPanel1.Controls.Count>0) {
                Sensor_Click((SensorControl)flowLayoutPanel1.Controls[0], false);
            }
            ShowLink = false;
        }

    }
}
