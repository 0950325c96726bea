/*
 * Runs the sensor-bus side of the form over one serial port. The query button clears the plot and
 * the panel and builds controls for ids 1 to 8 on a background thread. It then probes each control
 * in turn, drops those that give no usable two-byte reply, plots the rest and picks a current
 * sensor. The handleQuery helpers each send a parameter query to one id, read a nine-byte reply
 * and turn byte 6 into a small index. The threshold and zero buttons write registers in CRC-framed
 * requests and keep the new value only after the device's echo checks out. The port, the timeOut
 * flag checked after each ReadPortData call, and _isQueryInProgress under _queryLock are shared by
 * all of this code, so a second query click is refused until the running scan clears the flag.
 */
using ScottPlot;
using ScottPlot.Plottables;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Diagnostics;
using PointLaserUserSoftware.Controls;
using PointLaserUserSoftware.DataSource;
using PointLaserUserSoftware.Utils;
using Sunny.UI;

namespace PointLaserUserSoftware
{
    public partial class Form1 : Form
{
        /// <summary>
        /// Guards _isQueryInProgress, which the query button and Sensor_Click_init set and which
        /// ResetQueryStatus and the end of Sensor_Click_init clear.
        /// </summary>
        private readonly object _queryLock = new object();
        private bool _isQueryInProgress;
        /// <summary>
        /// Written when a query is accepted, after the in-progress check has passed; the
        /// rejected-click path returns before reaching it.
        /// </summary>
        private DateTime _lastQueryTime;

        /// <summary>
        /// The scan runs in a fixed order: check and claim the in-progress flag, validate the port,
        /// reset the plot and the timeout state, create eight controls on a worker thread, await
        /// it, release the flag, and only on success probe the panel through Sensor_Click_init.
        /// </summary>
        private async void uiButton5_Click(object sender, EventArgs e) 
        {
            RunToControl(false);//禁用或启用控件

            // 查询状态锁定检查
            lock(_queryLock)
            {
                if (_isQueryInProgress) // 检查是否已有查询在进行
                {
                    MessageBox.Show("已有查询正在进行中，请等待当前查询完成。", "查询正在进行", 
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                    // The flag belongs to the query already running, so clearing it here would let
                    // a third click start while that query is still busy.
                    return; // 直接返回，不重置查询状态
                }
                _isQueryInProgress = true; // 设置查询状态为正在进行
            }
            
            _lastQueryTime = DateTime.Now;
            
            try
            {
                this.uiButton5.Enabled = false;
                
                // 确保串口已正确处理
                if (!ValidateSerialPort())
                {
                    MessageBox.Show("串口验证失败，无法执行查询。", "验证失败", 
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // Re-enables the buttons and clears the in-progress flag before the early
                    // return, so a later click can try again.
                    ResetQueryStatus("串口验证失败");
                    return;
                }
                
                plot.Plot.Clear();
                // Clearing the plot also removes the old crosshair, so a fresh one is added at (0,
                // 0) and kept hidden until something shows it.
                Crosshair = plot.Plot.Add.Crosshair(0, 0);
                Crosshair.IsVisible = false;
                plot.Refresh();
                // earlyTime goes back to the default DateTime, and timeOut is cleared so a timeout
                // left over from an earlier read cannot abort the first reads of this scan.
                earlyTime = new DateTime();
                timeOut = false;

                // Posted before the worker thread starts, so it is queued ahead of the Invoke
                // calls in createSensor and the panel is emptied before any new control is added.
                BeginInvoke(new Action(() =>
                {
                    //清楚列表
                    flowLayoutPanel1.Controls.Clear();
                    RunToControl(false);//禁用或启用控件
                    uiButton3.Enabled = false;
                    tipLabel.Text = "正在查询...";
                }));
                
                // 使用线程而不是Task
                bool querySuccess = false;
                string resultMessage = "查询失败";
                
                try 
                {
                    // Bridges the raw thread to await: a normal run sets true, and a fault is
                    // rethrown at the await and lands in the catch below with querySuccess still
                    // false.
                    var tcs = new TaskCompletionSource<bool>();
                    var queryThread = new Thread(() => {
                        try 
                        {
                            // 逐个创建传感器
                            for (byte i = 1; i <= 8; i++)
                            {
                                // Builds controls for ids 1 through 8 in order, each added to the
                                // panel before the next is built because createSensor uses the
                                // blocking Invoke.
                                createSensor(i);
                            }
                            tcs.TrySetResult(true);
                        }
                        catch (Exception ex)
                        {
                            // This message box is shown from the worker thread, before the task is
                            // faulted.
                            MessageBox.Show($"传感器创建过程中发生错误: {ex.Message}", "查询错误", 
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                            tcs.TrySetException(ex);
                        }
                    });
                    
                    // A background thread does not keep the process alive if the form closes
                    // mid-scan.
                    queryThread.IsBackground = true;
                    queryThread.Start();
                    
                    // 等待任务完成，但不会阻塞UI线程
                    querySuccess = await tcs.Task;
                    // Reached only when the await did not throw.
                    resultMessage = "查询完成";
                }
                catch (Exception threadEx)
                {
                    resultMessage = $"查询异常: {threadEx.Message}";
                }
                
                // 重置查询状态并显示结果信息
                ResetQueryStatus(resultMessage);
                
                // False only when the worker faulted; the probe then never runs and the panel
                // keeps whatever controls were added before the error.
                if (querySuccess)
                {
                    // 查询完成后执行后续操作
                    this.BeginInvoke(new Action(() =>
                    {
                        // Skips the probe when the panel is empty or ShowLink is set, leaving the
                        // controls unprobed and unplotted.
                        if (flowLayoutPanel1.Controls.Count > 0 && !ShowLink)
                        {
                            // The first panel control, normally id 1, becomes the preferred
                            // current sensor for the probe.
                            Sensor_Click_init((SensorControl)flowLayoutPanel1.Controls[0],false);
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                // Catches failures outside the worker, such as in port validation or plot reset,
                // and restores the flag and the controls.
                MessageBox.Show($"查询处理过程中发生意外错误: {ex.Message}", "系统错误", 
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                ResetQueryStatus("发生错误");
                RunToControl(true); // 确保控件启用
            }

        }
        
        // 辅助方法，用于重置查询状态
        private void ResetQueryStatus(string statusMessage)
        {
            // The UI restore is only queued, but the flag is cleared at once in finally, even if
            // BeginInvoke throws, for example before the form's handle exists.
            try
            {
                // 在UI线程中重置状态
                this.BeginInvoke(new Action(() =>
                {
                    // 仅更新提示标签，不影响串口状态
                    tipLabel.Text = statusMessage;
                    
                    // 恢复UI控件状态
                    RunToControl(true);
                    uiButton3.Enabled = true;
                    uiButton5.Enabled = true;
                }));
            }
            finally
            {
                // 无论如何都确保查询状态被重置
                lock(_queryLock)
                {
                    _isQueryInProgress = false;
                }
            }
        }
        
        /// <summary>
        /// SensorSet and SensorControl are built on the caller's thread; only wiring the click
        /// handler and adding to the panel are marshalled, and Invoke blocks until both are done.
        /// </summary>
        private void createSensor(byte id)
        {
            var s = new SensorSet(id);
            var control = new SensorControl(s);
            
            this.Invoke(new EventHandler(delegate
            {
                control.SensorClick = Sensor_Click;
                flowLayoutPanel1.Controls.Add(control);   
            })); 
        }

        /// <summary>
        /// Reads a two-byte status reply on the UI thread with a 500 ms timeout. It returns true
        /// only when both bytes arrived and at least one is non-zero: 00 05 gives true, 00 00 gives
        /// false, and a timeout on byte 1 gives false.
        /// </summary>
        private bool checkSensorStatusById(byte sensorId)
        {
            bool readTimeout = false;
            byte[] resByte;
            // Starts true and is cleared by the first non-zero byte, so a reply of all zeros
            // counts as no answer.
            bool allZeros = true;  // 添加标志检测所有数据是否为0
            
            // 清空缓冲区
            PrepareForSensorQuery(sensorId);
            
            // 构建日志记录
            var logBuilder = new StringBuilder();
            var startTime = DateTime.Now;
            logBuilder.AppendLine($"[{DateTime.Now.ToString("HH:mm:ss.fff")}] 开始查询传感器ID: {sensorId}");
            
            // 发送查询命令
            if (!SendQueryCommandById(1, 1, sensorId))
            {
                logBuilder.AppendLine($"[{DateTime.Now.ToString("HH:mm:ss.fff")}] 查询命令发送失败，传感器ID: {sensorId}");
                // A failed send clears run and re-enables the controls before reporting the sensor
                // as absent.
                run = false;
                RunToControl(true);
                return false;
            }
            
            // 设置超时
            serialPort.ReadTimeout = 500;
            // Exactly two bytes are expected; a timeout partway leaves the unread bytes at 0.
            resByte = new byte[2];  // 初始化resByte
            
            // 同步读取响应
            var receiveStartTime = DateTime.Now;
            // The loop runs on the UI thread through the blocking Invoke, and the captured locals
            // readTimeout, allZeros and resByte are seen by the code after it.
            Invoke(new EventHandler(delegate
            {
                for (int i = 0; i < resByte.Length; i++)
                {
                    var byteStartTime = DateTime.Now;
                    byte byteRead = ReadPortData();
                    var byteEndTime = DateTime.Now;
            // timeOut is the shared flag checked after each ReadPortData call; return leaves only
            // the delegate, and readTimeout carries the result out.
            if (timeOut)
            {
                        readTimeout = true;
                        logBuilder.AppendLine($"[{DateTime.Now.ToString("HH:mm:ss.fff")}] 读取超时，字节位置: {i}，传感器ID: {sensorId}");
                        return;
                    }
                    resByte[i] = byteRead;
                    logBuilder.AppendLine($"[{DateTime.Now.ToString("HH:mm:ss.fff")}] 接收字节[{i}]: 0x{byteRead:X2} (读取耗时: {(byteEndTime - byteStartTime).TotalMilliseconds:F2}ms)");
                    
                    // 检查是否所有字节都是0
                    if (byteRead != 0)
                    {
                        allZeros = false;
                    }
                }
            }));
            var receiveEndTime = DateTime.Now;
            
            // 计算接收耗时
            var receiveTime = receiveEndTime - receiveStartTime;
            var totalTime = receiveEndTime - startTime;
            
            // 记录接收到的数据
            string byteString = BitConverter.ToString(resByte).Replace("-", " ");
            // The log is only built in this StringBuilder; nothing here writes it out.
            logBuilder.AppendLine($"[{DateTime.Now.ToString("HH:mm:ss.fff")}] 传感器ID: {sensorId} 接收完成，数据: [{byteString}]");
            logBuilder.AppendLine($"[{DateTime.Now.ToString("HH:mm:ss.fff")}] 接收耗时: {receiveTime.TotalMilliseconds:F2}ms, 总查询耗时: {totalTime.TotalMilliseconds:F2}ms");
            
            // 检查是否读取到超时或所有数据为0
            if (!readTimeout && !allZeros)
            {
                // 成功读取数据，结果为有效数据
                return true;
            }
            else
            {
                // 超时或无效数据
                return false;
            }
        }

        /// <summary>
        /// This is the probe that Sensor_Click_init awaits. The buffer discard and its 200 ms sleep
        /// run on the caller's thread, while the send and the two-byte read run on pool threads
        /// with a 300 ms timeout. The result follows the same rule as the synchronous version: true
        /// only for two bytes received with at least one non-zero.
        /// </summary>
        private async Task<bool> CheckSensorStatusByIdAsync(byte sensorId)
        {
            // 清空缓冲区
            PrepareForSensorQuery(sensorId);
            
            // 构建日志记录
            var logBuilder = new StringBuilder();
            var startTime = DateTime.Now;
            logBuilder.AppendLine($"[{DateTime.Now.ToString("HH:mm:ss.fff")}] 开始查询传感器ID: {sensorId}");
            
            // 发送查询命令
            bool commandSent = false;
            await Task.Run(() => 
            {
                // commandSent is captured by the lambda and read after the await has finished.
                commandSent = SendQueryCommandById(1, 1, sensorId);
            });
            
            if (!commandSent)
            {
                logBuilder.AppendLine($"[{DateTime.Now.ToString("HH:mm:ss.fff")}] 查询命令发送失败，传感器ID: {sensorId}");
                
                // 在UI线程上恢复控件状态
                if (this.InvokeRequired)
                    this.BeginInvoke(new Action(() => {
                        // Control state is changed on the UI thread, posted there when this code
                        // runs off it.
                        run = false;
                        RunToControl(true);
                    }));
                else
                {
                    run = false;
                    RunToControl(true);
                }
                
                return false;
            }
            
            // 设置读取超时
            serialPort.ReadTimeout = 300;
            
            // 使用异步方式读取响应
            byte[] resByte = new byte[2];
            bool allZeros = true;  // 添加标志检测所有数据是否为0
            bool readTimeout = false;
            
            var receiveStartTime = DateTime.Now;
            
            await Task.Run(() => 
            {
                // serialPort.ReadByte throws TimeoutException once ReadTimeout passes with no
                // data, so a silent sensor costs at most about 300 ms per byte.
                for (int i = 0; i < resByte.Length; i++)
                {
                    var byteStartTime = DateTime.Now;
                    try
                    {
                        // 直接读取串口数据
                        byte byteRead = (byte)serialPort.ReadByte();
                        var byteEndTime = DateTime.Now;
                        
                        resByte[i] = byteRead;
                        logBuilder.AppendLine($"[{DateTime.Now.ToString("HH:mm:ss.fff")}] 接收字节[{i}]: 0x{byteRead:X2} " +
                            $"(读取耗时: {(byteEndTime - byteStartTime).TotalMilliseconds:F2}ms)");
                        
                        // 检查是否所有字节都是0
                        if (byteRead != 0)
                        {
                            allZeros = false;
                        }
                    }
                    catch (TimeoutException)
                    {
                        // A timeout on byte 0 or 1 ends the read, and the method reports the
                        // sensor offline.
                        readTimeout = true;
                        logBuilder.AppendLine($"[{DateTime.Now.ToString("HH:mm:ss.fff")}] 读取超时，字节位置: {i}，传感器ID: {sensorId}");
                        return;
                    }
                    catch (Exception ex)
                    {
                        // 其他读取错误
                        readTimeout = true;
                        // Any other read error also counts as offline and additionally clears run
                        // and re-enables the controls.
                        logBuilder.AppendLine($"[{DateTime.Now.ToString("HH:mm:ss.fff")}] 读取错误: {ex.Message}");
                        
                        // 在UI线程上恢复控件状态
                        if (this.InvokeRequired)
                            this.BeginInvoke(new Action(() => {
                                run = false;
                                RunToControl(true);
                            }));
                        else
                        {
                            run = false;
                            RunToControl(true);
                        }
                        
                        return;
                    }
                }
            });
            
            var receiveEndTime = DateTime.Now;
            
            // 计算接收耗时
            var receiveTime = receiveEndTime - receiveStartTime;
            var totalTime = receiveEndTime - startTime;
            
            // 记录接收到的数据
            string byteString = BitConverter.ToString(resByte).Replace("-", " ");
            logBuilder.AppendLine($"[{DateTime.Now.ToString("HH:mm:ss.fff")}] 传感器ID: {sensorId} 接收完成，数据: [{byteString}]");
            logBuilder.AppendLine($"[{DateTime.Now.ToString("HH:mm:ss.fff")}] 接收耗时: {receiveTime.TotalMilliseconds:F2}ms, " +
                $"总查询耗时: {totalTime.TotalMilliseconds:F2}ms");
            
            // 检查接收数据是否有效
            if (readTimeout || allZeros)
            {
                // When both conditions hold, the reason names the timeout, because it is tested
                // first.
                logBuilder.AppendLine($"[{DateTime.Now.ToString("HH:mm:ss.fff")}] 传感器ID: {sensorId} 查询失败，" +
                    $"原因: {(readTimeout ? "超时" : "接收到全0数据")}");
                return false;
            }
            
            logBuilder.AppendLine($"[{DateTime.Now.ToString("HH:mm:ss.fff")}] 传感器ID: {sensorId} 查询成功");
            return true;
        }
        
        /// <summary>
        /// 异步检查指定传感器的在线状态
        /// </summary>
        /// <param name="sensorsetId">传感器集ID</param>
        /// <returns>传感器是否在线的任务</returns>
        private async Task<bool> AssignmentCheckCurrentSensorSetAsync(byte sensorsetId)
        {
            // Forwards the id unchanged to the asynchronous probe and passes on its result.
            return await CheckSensorStatusByIdAsync(sensorsetId);
        }

        /// <summary>
        /// Probes every panel control in sequence, awaiting each, and records the result in
        /// sensorOnlineStatus. Responders get a plot line; non-responders are removed once the loop
        /// ends. The preferred control becomes current if it answered, otherwise the first
        /// responder does. update is not read here.
        /// </summary>
        private async void Sensor_Click_init(SensorControl control,bool update)
        {
            // The scan stays in progress until every probe has ended, so a second scan cannot
            // clear the panel or use the port while a probe awaits.
            lock(_queryLock)
            {
                _isQueryInProgress = true;
            }
            this.CurrentSensorControl = control;
            
            // 保存当前选中的传感器ID
            byte currentSensorId = 0;
            // Set only when the preferred sensor itself answered the probe.
            bool currentActivated = false;
            
            //清空并重置传感器在线状态字典
            sensorOnlineStatus.Clear();
            // The online map is rebuilt from scratch on each call, so entries for sensors removed
            // earlier do not survive.
            lastStatusCheckTime = DateTime.Now;
            
            // 首先记录离线和在线的传感器
            var offlineSensors = new List<SensorControl>();
            var onlineSensors = new List<SensorControl>();
            
            foreach (SensorControl c in flowLayoutPanel1.Controls)
            {
                // Repeated on each pass, so the controls are disabled again before every awaited
                // probe and re-enabled only at the end.
                RunToControl(false);
                // Only the preferred control is marked selected; its id is remembered and every
                // parameter combo is cleared so no stale value shows.
                if (c.SensorSet.id == CurrentSensorControl.SensorSet.id)
                {
                    CurrentSensorControl.SensorSet.selected = true;
                    currentSensorId = c.SensorSet.id;
                    
                    //清除combox的选中
                    this.GZMSBox.SelectedIndex = -1;
                    this.CKCBBox.SelectedIndex = -1;
                    this.JCSCBox.SelectedIndex = -1;
                    this.MNXZBox.SelectedIndex = -1;
                    this.WBSRBox.SelectedIndex = -1;
                    this.SCDSBox.SelectedIndex = -1;
                    this.TIMERBox.SelectedIndex = -1;
                    this.BCBox.SelectedIndex = -1;
                    this.XPXZBox.SelectedIndex = -1;
                    this.SCXZBox.SelectedIndex = -1;
                    this.XSMSBox.SelectedIndex = -1;
                }
                else
                {
                    c.SensorSet.selected = false;
                }
                // Called for every control, selected or not.
                c.SelectSensor();

                // 使用异步方式检查传感器在线状态，避免UI冻结
                bool checkStatus = await AssignmentCheckCurrentSensorSetAsync(c.SensorSet.id);
                
                // 保存传感器在线状态
                sensorOnlineStatus[c.SensorSet.id] = checkStatus;
                
                // 如果传感器不在线(可能被移除)，记录下来后续处理
                if (!checkStatus)
                {
                    // 记录因无响应而应移除的传感器
                    c.Status = false;
                    // Offline controls are only collected here; removing them inside this foreach
                    // would change the Controls collection being enumerated.
                    offlineSensors.Add(c);
                }
                else
                {
                    // 传感器在线
                    c.Status = true;
                    onlineSensors.Add(c);
                    // The scatter is kept on the control so it can be removed from the plot later.
                    c.scatter = AddLine(c.DataX, c.DataY, c.SensorSet.id);
                    
                    if (c.SensorSet.id == currentSensorId)
                    {
                        currentActivated = true;
                    }
                }
            }

            // 移除离线的传感器
            foreach (var offlineSensor in offlineSensors)
            {
                // 先清除对应的图表数据
                if (offlineSensor.scatter != null)
                {
                    // Offline controls get no line in this pass, so only a scatter left from an
                    // earlier pass is removed here.
                    plot.Plot.Remove(offlineSensor.scatter);
                }
                
                // 然后从界面移除
                flowLayoutPanel1.Controls.Remove(offlineSensor);
                // Disposing after removal releases the control's window handle.
                offlineSensor.Dispose();
            }
            
            // 刷新界面
            if (offlineSensors.Count > 0)
            {
                flowLayoutPanel1.Refresh();
                plot.Refresh();
                // For example, if ids 3 to 8 do not answer, six controls are removed and the label
                // reads that six offline sensors were removed.
                tipLabel.Text = $"已移除 {offlineSensors.Count} 个离线传感器";
            }

            // currentSensorId stays 0 when the passed control's id matches no panel control, and
            // then neither branch runs and the label is left as it was.
            if (currentActivated && currentSensorId != 0)
            {
                // 从当前激活的传感器赋值
                AssignmentCurrentSensorSet(currentSensorId);
                // Overwrites any removal message set just above.
                tipLabel.Text = "查询完成";
            }
            else if (currentSensorId != 0 && !currentActivated)
            {
                // 选中的传感器不在线，尝试选择另一个在线的传感器
                if (onlineSensors.Count > 0)
                {
                    // Panel order decides the choice; after createSensor this is the lowest
                    // responding id.
                    SensorControl firstOnlineSensor = onlineSensors[0];
                    Debug.WriteLine($"当前选中的传感器不在线，自动选择第一个在线传感器: {firstOnlineSensor.SensorSet.id}");
                    
                    // 仅选中第一个在线传感器
                    foreach (SensorControl c in flowLayoutPanel1.Controls)
                    {
                        c.SensorSet.selected = (c.SensorSet.id == firstOnlineSensor.SensorSet.id);
                        c.SelectSensor();
                        this.IPBox.IntValue = c.SensorSet.id;
                    }
                    
                    // 更新当前选中的传感器
                    CurrentSensorControl = firstOnlineSensor;
                    AssignmentCurrentSensorSet(firstOnlineSensor.SensorSet.id);
                    
                    // For example, if sensor 1 is silent and 2 answers, the label says sensor 1 is
                    // offline and sensor 2 was chosen.
                    tipLabel.Text = $"传感器 {currentSensorId} 不在线，已自动选择传感器 {firstOnlineSensor.SensorSet.id}";
                }
                else
                {
                    tipLabel.Text = "没有在线的传感器可用";
                }
            }
            
            RunToControl(true); // 确保控件启用
            // Cleared only on this normal path, at the end of the whole probe.
            lock(_queryLock)
            {
                _isQueryInProgress = false;
            }
        }
        
        /// <summary>
        /// Sends query 0x01 with 0x01 to the given id, reads nine bytes on the UI thread with a 300
        /// ms timeout, and returns byte 6 as an index from 0 to 3.
        /// </summary>
        private int handleQueryGzmsParam(int id)
        {
            if (!SendQueryCommandById(0x01, 0x01, (byte)id))
            {
                run = false;
                RunToControl(true);
            }

            serialPort.ReadTimeout = 300;
            byte[] resByte = new byte[9];
            Invoke(new EventHandler(delegate
            {
                // On a timeout the loop stops and the bytes not yet read stay 0, so a reply lost
                // before byte 6 gives 0.
                for (int i = 0; i < resByte.Length; i++)
                {
                    byte value = ReadPortData();
                    if (timeOut)
                    {
                        return;
                    }
                    resByte[i] = value;
                }
            }));

            // Maps byte 6 from 0x00–0x03 to 0–3; anything else, such as 0x07, also gives 0, the
            // same as a real 0x00.
            return resByte[6] switch
            {
                0x00 => 0,
                0x01 => 1,
                0x02 => 2,
                0x03 => 3,
                _ => 0
            };
        }
        /// <summary>
        /// Same pattern: a timeout stops the read early. Unread bytes stay 0, so a lost reply also
        /// yields 0.
        /// </summary>
        private int handleQueryCkcbParam(int id)
        {
            if (!SendQueryCommandById(0x02, 0x01, (byte)id))
            {
                run = false;
                RunToControl(true);
            }

            // No ReadTimeout is set here, so the reads use whatever value the port last had, such
            // as 300 ms left by an earlier query.
            byte[] resByte = new byte[9];
            Invoke(new EventHandler(delegate
            {
                for (int a = 0; a < resByte.Length; a++)
                {
                    byte b = ReadPortData();
                    if (timeOut)
                    {
                        return;
                    }
                    resByte[a] = b;
                }
            }));
            return resByte[6] switch
            {
                0x00 => 0,
                0x01 => 1,
                0x02 => 2,
                0x03 => 3,
                _ => 0
            };
        }
        /// <summary>
        /// Same shape as the other queries, with 0x03 as the first command argument.
        /// </summary>
        private int handleQueryJcscParam(int id)
        {
            if (!SendQueryCommandById(0x03, 0x01, (byte)id))
            {
                run = false;
                RunToControl(true);
            }

            byte[] resByte = new byte[9];
            Invoke(new EventHandler(delegate
            {
                for (int a = 0; a < resByte.Length; a++)
                {
                    byte b = ReadPortData();
                    if (timeOut)
                    {
                        return;
                    }
                    resByte[a] = b;
                }
            }));
            return resByte[6] switch
            {
                0x00 => 0,
                0x01 => 1,
                0x02 => 2,
                0x03 => 3,
                _ => 0
            };
        }
        /// <summary>
        /// Nothing is sent; z is fixed at 0, so this always returns 0. No helper here sends the
        /// 0x04 code that falls between the 0x03 and 0x05 queries.
        /// </summary>
        private int handleQueryMnxzParam(int id)
        {
            //模拟选择没有下属内容
            int z = 0;


            int res = z switch
            {
                0x00 => 0,
                0x01 => 1,
                0x02 => 2,
                0x03 => 3,
                _ => 0
            };
            return res;
        }
        /// <summary>
        /// Same shape, with 0x05 as the first command argument.
        /// </summary>
        private int handleQueryWbsrParam(int id)
        {
            if (!SendQueryCommandById(0x05, 0x01, (byte)id))
            {
                run = false;
                RunToControl(true);
            }

            byte[] resByte = new byte[9];
            Invoke(new EventHandler(delegate
            {
                for (int a = 0; a < resByte.Length; a++)
                {
                    byte b = ReadPortData();
                    if (timeOut)
                    {
                        return;
                    }
                    resByte[a] = b;
                }
            }));
            return resByte[6] switch
            {
                0x00 => 0,
                0x01 => 1,
                0x02 => 2,
                0x03 => 3,
                _ => 0
            };
        }
        /// <summary>
        /// The only query here whose second command argument is 0x02 instead of 0x01; the reply is
        /// still read as nine bytes.
        /// </summary>
        private int handleQueryScdsParam(int id)
        {
            if (!SendQueryCommandById(0x06, 0x02, (byte)id))
            {
                run = false;
                RunToControl(true);
            }

            byte[] resByte = new byte[9];
            Invoke(new EventHandler(delegate
            {
                for (int a = 0; a < resByte.Length; a++)
                {
                    byte b = ReadPortData();
                    if (timeOut)
                    {
                        return;
                    }
                    resByte[a] = b;
                }
            }));
            return resByte[6] switch
            {
                0x00 => 0,
                0x01 => 1,
                0x02 => 2,
                0x03 => 3,
                _ => 0
            };
        }
        /// <summary>
        /// Unlike the others, this accepts byte 6 values from 0 to 8: 0x05 gives 5, while 0x0C
        /// falls back to 0.
        /// </summary>
        private int handleQueryTimeValueParam(int id)
        {
            if (!SendQueryCommandById(0x07, 0x01, (byte)id))
            {
                run = false;
                RunToControl(true);
            }

            byte[] resByte = new byte[9];
            Invoke(new EventHandler(delegate
            {
                for (int a = 0; a < resByte.Length; a++)
                {
                    byte b = ReadPortData();
                    if (timeOut)
                    {
                        return;
                    }
                    resByte[a] = b;
                }
            }));

            // Byte 6 holds the delay's index in TIMERBox's nine entries.
            return resByte[6] <= 0x08 ? resByte[6] : 0;
        }
        /// <summary>
        /// Same shape, with 0x08 as the first command argument.
        /// </summary>
        private int handleQueryXsmsParam(int id)
        {
            if (!SendQueryCommandById(0x08, 0x01, (byte)id))
            {
                run = false;
                RunToControl(true);
            }

            byte[] resByte = new byte[9];
            Invoke(new EventHandler(delegate
            {
                for (int a = 0; a < resByte.Length; a++)
                {
                    byte b = ReadPortData();
                    if (timeOut)
                    {
                        return;
                    }
                    resByte[a] = b;
                }
            }));
            return resByte[6] switch
            {
                0x00 => 0,
                0x01 => 1,
                0x02 => 2,
                0x03 => 3,
                _ => 0
            };
        }
        /// <summary>
        /// Same shape, with 0x09 as the first command argument.
        /// </summary>
        private int handleQueryBcParam(int id)
        {
            if (!SendQueryCommandById(0x09, 0x01, (byte)id))
            {
                run = false;
                RunToControl(true);
            }

            byte[] resByte = new byte[9];
            Invoke(new EventHandler(delegate
            {
                for (int a = 0; a < resByte.Length; a++)
                {
                    byte b = ReadPortData();
                    if (timeOut)
                    {
                        return;
                    }
                    resByte[a] = b;
                }
            }));
            return resByte[6] switch
            {
                0x00 => 0,
                0x01 => 1,
                0x02 => 2,
                0x03 => 3,
                _ => 0
            };
        }
        /// <summary>
        /// Same shape, with 0x0A as the first command argument.
        /// </summary>
        private int handleQueryXpxzParam(int id)
        {
            if (!SendQueryCommandById(0x0A, 0x01, (byte)id))
            {
                run = false;
                RunToControl(true);
            }

            byte[] resByte = new byte[9];
            Invoke(new EventHandler(delegate
            {
                for (int a = 0; a < resByte.Length; a++)
                {
                    byte b = ReadPortData();
                    if (timeOut)
                    {
                        return;
                    }
                    resByte[a] = b;
                }
            }));
            return resByte[6] switch
            {
                0x00 => 0,
                0x01 => 1,
                0x02 => 2,
                0x03 => 3,
                _ => 0
            };
        }
        /// <summary>
        /// Nothing is sent; this always returns 0.
        /// </summary>
        private int handleQueryScxzParam(int id)
        {
            //模拟测量只有单个选项
            int z = 0;


            int res = z switch
            {
                0x00 => 0,
                0x01 => 1,
                0x02 => 2,
                0x03 => 3,
                _ => 0
            };
            return res;
        }

        /// <summary>
        /// 准备发送传感器查询
        /// </summary>
        /// <param name="sensorId">要查询的传感器ID</param>
        /// <returns>准备是否成功</returns>
        private bool PrepareForSensorQuery(byte sensorId)
        {
            // 清空输入输出缓冲区
            try
            {
                // Old reply bytes left in the buffer would otherwise be read as this reply;
                // discard failures, such as on a closed port, are ignored. The following 200 ms
                // sleep blocks the calling thread, which is the UI thread when the async probe
                // calls this.
                serialPort.DiscardInBuffer();
                serialPort.DiscardOutBuffer();
            }
            catch
            {
                // 忽略清空缓冲区可能发生的错误
            }
            
            // 短暂延迟确保传感器有足够时间处理请求
            Thread.Sleep(200);
            // Returns true on every path, so a caller cannot tell whether the discard worked;
            // sensorId is not used.
            return true;
        }

        /// <summary>
        /// A plain click: it marks only the clicked control as selected, without probing or
        /// changing the plot, then calls the parameterless AssignmentCurrentSensorSet.
        /// </summary>
        private void Sensor_Click(SensorControl control, bool update)
        {
            CurrentSensorControl = control;
            foreach (SensorControl c in flowLayoutPanel1.Controls)
            {
                if (c.SensorSet.id == CurrentSensorControl.SensorSet.id)
                {
                    CurrentSensorControl.SensorSet.selected = true;
                }
                else
                {
                    c.SensorSet.selected = false;
                }
                c.SelectSensor();
            }
            AssignmentCurrentSensorSet();
        }

        /// <summary>
        /// Each call attaches the four GotFocus handlers again, so calling it twice would run each
        /// handler twice per focus.
        /// </summary>
        private void InitTextBox()
        {
            this.IPBox.GotFocus += new EventHandler(this.IPBox_GotFocus);
            this.YCBox.GotFocus += new EventHandler(this.YCBox_GotFocus);
            this.UPLIMITBox.GotFocus += new EventHandler(this.UPLIMITBox_GotFocus);
            this.LOWERLIMITBox.GotFocus += new EventHandler(this.LOWERLIMITBox_GotFocus);
        }

        //下阈值Box获取焦点 按钮修改为可用
        private void LOWERLIMITBox_GotFocus(object sender, EventArgs e)
        {
            // Focusing the box enables its send button and saves the current value, so a rejected
            // entry can be put back.
            lowlimitBtn.Enabled = true;
            //下阈值焦点获取时，缓冲临时数据
            tempLOWER=LOWERLIMITBox.DoubleValue;
        }
        /// <summary>
        /// Rejects a lower limit above the upper one, otherwise writes it to register 0x000D. The
        /// value is scaled by dividend and truncated: 1.239 with dividend 100 becomes 123, which is
        /// 0x0000007B.
        /// </summary>
        private void lowlimitBtn_Click(object sender, EventArgs e)
        {

            //下阈值不可大于上阈值
            if (LOWERLIMITBox.DoubleValue > UPLIMITBox.DoubleValue)
            {
                MessageBox.Show("下阈值不得大于上阈值");
                LOWERLIMITBox.DoubleValue = tempLOWER;
            }
            else
            {
                var val = PortDataUtil.IntToByte((int)(LOWERLIMITBox.DoubleValue * CurrentSensorControl.SensorSet.dividend));
                // Laid out as a Modbus RTU write-multiple-registers request: slave id, 0x10, start
                // register 0x000D, two registers, four data bytes, with the CRC appended by
                // GenerateCRC.
                byte[] sendData = new byte[] { 0x00, 0x10, 0x00, 0x0D, 0x00, 0x02, 0x04, 0x00, 0x00, 0x00, 0x00 };
                
                // 设置传感器ID
                sendData[0] = CurrentSensorControl.SensorSet.id;
                
                // 数据格式，高位在前，低位在后
                sendData[7] = val[3];  // 最高字节放在第8个字节
                sendData[8] = val[2];
                sendData[9] = val[1];
                // With val[0] as the lowest byte, 123 goes out as 00 00 00 7B in bytes 7 to 10.
                sendData[10] = val[0];  // 最低字节放在第11个字节

                if (SendData(PortDataUtil.GenerateCRC(sendData)))
                {
                    // The expected reply repeats the first six request bytes plus their CRC, and
                    // ValidateResByte is handed that frame to compare against.
                    byte[] res = new byte[] { 0x00, 0x10, 0x00, 0x0D, 0x00, 0x02 };
                    res[0] = CurrentSensorControl.SensorSet.id;

                    if (ValidateResByte(PortDataUtil.GenerateCRC(res)))
                    {
                        // The model keeps the new limit only after the device confirmed it; on
                        // failure the box shows the stored value again, divided back by dividend.
                        CurrentSensorControl.SensorSet.lower_limit_value = (int)(LOWERLIMITBox.DoubleValue * CurrentSensorControl.SensorSet.dividend);

                    }
                    else
                    {
                        //通讯失败阈值回退
                        LOWERLIMITBox.DoubleValue = (double)CurrentSensorControl.SensorSet.lower_limit_value / CurrentSensorControl.SensorSet.dividend;
                    }
                    // Disabled only when the send itself succeeded; if SendData fails, the button
                    // stays enabled and the box keeps the unsent value.
                    lowlimitBtn.Enabled = false;
                }
            }

        }

        //上阈值Box获取焦点 按钮修改为可用
        private void UPLIMITBox_GotFocus(object sender, EventArgs e)
        {
            uplimitBtn.Enabled = true;
            //上阈值缓冲临时
            tempUP = UPLIMITBox.DoubleValue;
        }
        /// <summary>
        /// An upper limit below the lower one is refused unless the detection mode is 通常检测. In that
        /// mode it is sent to register 0x000C, and once the device confirms it, the lower limit is
        /// pulled down to match.
        /// </summary>
        private void uplimitBtn_Click(object sender, EventArgs e)
        {
            //上阈值不可小于下阈值
            if (LOWERLIMITBox.DoubleValue > UPLIMITBox.DoubleValue && JCSCBox.SelectedItem.ToString() != "通常检测")
            {
                MessageBox.Show("上阈值不得小于下阈值");
                UPLIMITBox.DoubleValue = tempUP;
            }
            else
            {
                var val = PortDataUtil.IntToByte((int)(UPLIMITBox.DoubleValue * CurrentSensorControl.SensorSet.dividend));
                // Same frame as the lower limit, but it starts at register 0x000C.
                byte[] sendData = new byte[] { 0x00, 0x10, 0x00, 0x0C, 0x00, 0x02, 0x04, 0x00, 0x00, 0x00, 0x00 };
                
                // 设置传感器ID
                sendData[0] = CurrentSensorControl.SensorSet.id;
                
                // 数据格式，高位在前，低位在后
                sendData[7] = val[3];  // 最高字节放在第8个字节
                sendData[8] = val[2];
                sendData[9] = val[1];
                sendData[10] = val[0];  // 最低字节放在第11个字节




                if (SendData(PortDataUtil.GenerateCRC(sendData)))
                {
                    byte[] res = new byte[] { 0x00, 0x10, 0x00, 0x0C, 0x00, 0x02 };
                    res[0] = CurrentSensorControl.SensorSet.id;

                    if (ValidateResByte(PortDataUtil.GenerateCRC(res)))
                    {
                        CurrentSensorControl.SensorSet.up_limit_value = (int)(UPLIMITBox.DoubleValue * CurrentSensorControl.SensorSet.dividend);
                        
                        //当前模式为通常检测模式时，上阈值下阈值绑定
                        if(LOWERLIMITBox.DoubleValue > UPLIMITBox.DoubleValue && JCSCBox.SelectedItem.ToString() == "通常检测")
                        {
                            // Only the local lower limit and its box are changed; no frame is sent
                            // for register 0x000D here.
                            CurrentSensorControl.SensorSet.lower_limit_value = CurrentSensorControl.SensorSet.up_limit_value;
                            LOWERLIMITBox.DoubleValue = UPLIMITBox.DoubleValue;
                        }

                    }
                    else
                    {
                        //通讯失败阈值回退
                        UPLIMITBox.DoubleValue = (double)CurrentSensorControl.SensorSet.up_limit_value / CurrentSensorControl.SensorSet.dividend;
                    }
                    uplimitBtn.Enabled = false;
                }
            }

        }

        /// <summary>
        /// Writes 1 to register 0x000B and checks the echo, then reads two registers from 0x000B
        /// with function 0x04 and loads the zero value from the reply. The reads run directly on
        /// the UI thread.
        /// </summary>
        private void uiButton10_Click(object sender, EventArgs e)
        {
            byte[] queryByteData = new byte[] { 0x00, 0x10, 0x00, 0x0B, 0x00, 0x01, 0x02, 0x00, 0x01 };
            queryByteData[0] = CurrentSensorControl.SensorSet.id;
            if (!SendData(PortDataUtil.GenerateCRC(queryByteData)))
            {
                //数据发送失败
                return;
            }

            byte[] queryResData = new byte[] { 0x00, 0x10, 0x00, 0x0B, 0x00, 0x01 };
            queryResData[0] = CurrentSensorControl.SensorSet.id;
            if (!ValidateResByte(PortDataUtil.GenerateCRC(queryResData)))
            {
                return;
            }
            ShowMessage("取消调零成功！");
            

            byte[] queryData = new byte[] { 0x00, 0x04, 0x00, 0x0B, 0x00, 0x02 };
            queryData[0] = CurrentSensorControl.SensorSet.id;
            if (!SendData(PortDataUtil.GenerateCRC(queryData)))
            {
                //数据发送失败
                return;
            }
            // The reply is nine bytes: id, function, byte count, four data bytes and a two-byte
            // CRC.
            byte[] resByte = new byte[9];
            for (int i = 0; i < resByte.Length; i++)
            {
                byte reByte = ReadPortData();
                if (timeOut)
                {
                    ShowMessage("此传感器断连！");
                    return;
                }
                resByte[i] = reByte;
            }

            // On a CRC mismatch the stored zero value and ZEROBox stay unchanged, with no message.
            if (PortDataUtil.CheckCRC(resByte))
            {
                // Bytes 5 and 6 are reversed before ToInt16, so on a little-endian machine byte 5
                // is the high byte. For example, FF 38 gives -200, and with dividend 100 the box
                // shows -2.0; bytes 3 and 4 are ignored.
                CurrentSensorControl.SensorSet.zero_value = BitConverter.ToInt16(new byte[] { resByte[6], resByte[5] }, 0);
                ZEROBox.DoubleValue = (double)CurrentSensorControl.SensorSet.zero_value / CurrentSensorControl.SensorSet.dividend;
            }
        }
    }
}
