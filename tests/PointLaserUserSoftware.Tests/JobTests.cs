using System;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using OfficeOpenXml;
using PointLaserUserSoftware.Utils;
using ScottPlot.WinForms;
using Sunny.UI;
using Xunit;

namespace PointLaserUserSoftware.Tests
{
    public class JobTests
    {
        [Fact]
        public void StartOpensThePortAndShowsTheMainWindowWithItsChart()
        {
            using (var app = new App(1))
            {
                // A port that does not exist fails to open, and the dialog stays up, so the next
                // Connect finds the same dialog.
                Assert.Contains("无法打开串口", app.Connect(app.Line.Port + "-missing"));
                Assert.Null(app.Connect(app.Line.Port));
                Assert.True(Ui.Do(() => app.Get<SerialPort>("serialPort").IsOpen));
                Assert.IsType<ScottPlot.WinForms.FormsPlot>(Ui.Do(() => app.Get<UIPanel>("ChartPanel").Controls[0]));
                Assert.Equal("实际距离", Ui.Do(() => app.Get<UIComboBox>("uiComboBox1").Text));
            }
        }

        [Fact]
        public void SearchFindsTheAnsweringSensorsAndLoadsTheFirst()
        {
            using (var app = App.Connected(1, 3))
            {
                app.Search();
                // Tiles are ordered by id, and ids need not be consecutive.
                Assert.Equal(new byte[] { 1, 3 }, app.Tiles.Select(t => t.SensorSet.id));
                Assert.All(app.Tiles, t => Assert.True(t.Status));
                Assert.True(app.Tiles[0].SensorSet.selected);
                Assert.Equal(1, Ui.Do(() => app.Get<UITextBox>("IPBox").IntValue));
                Assert.Equal(3, Ui.Do(() => app.Get<UIComboBox>("uiComboBox2").SelectedIndex));
                Assert.Equal(0, Ui.Do(() => app.Get<UIComboBox>("GZMSBox").SelectedIndex));
            }
        }
    

        [Fact]
        public void ClickingATileLoadsItsSettingsAndShowsASilentSensorOffline()
        {
            using (var app = App.Connected(1, 2))
            {
                app.Search();
                app.ClickTile(app.Tiles[1]);
                Assert.Equal(2, Ui.Do(() => app.Get<UITextBox>("IPBox").IntValue));
                Ui.Do(() => app.Get<UIComboBox>("TIMERBox").SelectedItem = "100ms");
                Ui.Do(() => app.Get<UIComboBox>("SCDSBox").SelectedItem = "输出延长");
                app.ClickTile(app.Tiles[0]);
                // Each tile keeps its own settings; switching back to sensor 1 shows its 5ms, not
                // sensor 2's 100ms.
                Assert.Equal("5ms", Ui.Do(() => app.Get<UIComboBox>("TIMERBox").Text));
                app.ClickTile(app.Tiles[1]);
                Assert.Equal("100ms", Ui.Do(() => app.Get<UIComboBox>("TIMERBox").Text));
                Assert.Equal("输出延长", Ui.Do(() => app.Get<UIComboBox>("SCDSBox").Text));

                // With only sensor 1 left, sensor 2's tile goes offline and its boxes are cleared.
                app.Line.Restart(1);
                app.ClickTile(app.Tiles[1]);
                Assert.False(app.Tiles[1].Status);
                Assert.Equal(-1, Ui.Do(() => app.Get<UIComboBox>("TIMERBox").SelectedIndex));
            }
        }

        [Fact]
        public void StartPollsReadingsIntoTilesExportListsAndChartUntilStop()
        {
            using (var app = App.Connected(1, 2))
            {
                app.Search();
                app.Click("uiButton2");
                Ui.WaitFor(() => app.Tiles.All(t => t.ExcelX.Count >= 3));
                app.Click("uiButton3");
                // Gives any pass still running time to end before the counts are taken; the later
                // 1500 ms pause shows no more samples arrive.
                Thread.Sleep(1000);
                int[] counts = Ui.Do(() => app.Tiles.Select(t => t.DataX.Count).ToArray());
                foreach (var tile in app.Tiles)
                {
                    Assert.EndsWith("mm", tile.Distance);
                    Assert.Equal(tile.ExcelY.Last(), tile.Distance);
                    Assert.Equal(tile.DataX.Count, tile.scatter.Data.GetScatterPoints().Count);
                    // Readings are in hundredths of a mm, so the simulator's 6500 to 13500 show as
                    // 65 to 135 mm.
                    Assert.InRange(tile.DataY.Last(), 65, 135);
                    // One pass waits 200 ms for each sensor's reply and pauses 200 ms after it, so
                    // a sensor's samples are a whole pass over both sensors apart.
                    var times = tile.ExcelX.Select(DateTime.Parse).ToList();
                    Assert.All(times.Zip(times.Skip(1), (a, b) => (b - a).TotalMilliseconds), gap => Assert.True(gap > 700));
                }
                Thread.Sleep(1500);
                Assert.Equal(counts, Ui.Do(() => app.Tiles.Select(t => t.DataX.Count).ToArray()));
            }
        }

        [Fact]
        public void SingleReadTakesOneReading()
        {
            using (var app = App.Connected(1))
            {
                app.Search();
                var tile = app.Tiles[0];
                app.SingleRead();
                Thread.Sleep(1000);
                Assert.Single(tile.ExcelX);
                // Distance is data / 100 to two places, e.g. data 10234 gives "102.34mm".
                Assert.Equal((tile.data / 100.0).ToString("F2") + "mm", tile.Distance);
            }
        }

        [Fact]
        public void DisplayModeReformatsTheTiles()
        {
            using (var app = App.Connected(1))
            {
                app.Search();
                var tile = app.Tiles[0];
                app.SingleRead();
                var box = app.Get<UIComboBox>("uiComboBox1");
                Ui.Do(() => box.SelectedItem = "十六进制");
                // Hex mode shows the float's bytes most significant first; BitConverter gives them
                // in machine order, hence the reverse. E.g. 100.0f gives "42C80000".
                byte[] bytes = BitConverter.GetBytes((float)(tile.data / 100.0));
                Array.Reverse(bytes);
                Assert.Equal(BitConverter.ToString(bytes).Replace("-", ""), tile.Distance);
                Ui.Do(() => box.SelectedItem = "显示距离");
                // This mode subtracts the zero first, e.g. data 10000 with zero 2500 gives
                // "75.00mm".
                Assert.Equal(((tile.data - tile.SensorSet.zero_value) / 100.0).ToString("F2") + "mm", tile.Distance);
                Ui.Do(() => box.SelectedItem = "实际距离");
                Assert.Equal((tile.data / 100.0).ToString("F2") + "mm", tile.Distance);
            }
        }

        [Fact]
        public void SettingsComboWritesToTheSelectedSensorOnly()
        {
            using (var app = App.Connected(1, 2))
            {
                app.Search();
                Ui.Do(() => app.Get<UIComboBox>("GZMSBox").SelectedItem = "高速模式");
                // 高速模式 is stored as 2 in register 1, and only on the selected sensor.
                Ui.WaitFor(() => app.Line.Value(1, 1) == 2);
                Assert.NotEqual(2, app.Line.Value(2, 1));

                // A sensor that refuses the write keeps its setting, and the box is loaded from it.
                app.Line.Restart();
                // With the simulator stopped, the test answers as the sensor on the raw simulator
                // end.
                using (var sensorEnd = new SerialPort(app.Line.SimEnd) { ReadTimeout = 3000 })
                {
                    sensorEnd.Open();
                    Ui.Post(() => app.Get<UIComboBox>("GZMSBox").SelectedItem = "标准模式");
                    // Consumes the 11-byte write request.
                    RuleTests.Read(sensorEnd, 11);
                    // GenerateCRC appends two bytes, so 6 bytes go out as 8 and 7 as 9.
                    sensorEnd.Write(PortDataUtil.GenerateCRC(new byte[] { 1, 0x88, 0, 1, 0, 1 }), 0, 8);
                    for (int i = 0; i < 10; i++)
                    {
                        // Byte 3 of each 8-byte read request is the register. Register 1 reports
                        // 2, the stored mode, and every other register reports 0.
                        byte register = RuleTests.Read(sensorEnd, 8)[3];
                        sensorEnd.Write(PortDataUtil.GenerateCRC(new byte[] { 1, 4, 4, 0, 0, 0, (byte)(register == 1 ? 2 : 0) }), 0, 9);
                    }
                    Assert.Equal("设置失败,请重新设置！", app.Message());
                    Assert.Equal("高速模式", Ui.Do(() => app.Get<UIComboBox>("GZMSBox").Text));
                }
            }
        }

        [Fact]
        public void IdEdgeAndLimitButtonsWriteTheirValuesAndRefuseBadOnes()
        {
            using (var app = App.Connected(1, 2))
            {
                app.Search();
                var set = app.Tiles[0].SensorSet;
                // Values are written in hundredths, e.g. 1.5 gives 150 and 120 gives 12000.
                Write(app, "YCBox", "ycBtn", 1.5);
                Assert.Equal(150, app.Line.Value(1, 4));
                Write(app, "UPLIMITBox", "uplimitBtn", 120);
                Assert.Equal(12000, app.Line.Value(1, 12));
                Assert.Equal(12000, set.up_limit_value);
                Write(app, "LOWERLIMITBox", "lowlimitBtn", 100);
                Assert.Equal(10000, app.Line.Value(1, 13));

                // 125 is above the upper limit of 120, so it is refused, the box reverts to 100
                // and the stored limit stays.
                Write(app, "LOWERLIMITBox", "lowlimitBtn", 125);
                Assert.Equal("下阈值不得大于上阈值", app.Message());
                Assert.Equal(100, Ui.Do(() => app.Get<UITextBox>("LOWERLIMITBox").DoubleValue));
                Assert.Equal(10000, set.lower_limit_value);

                // Id 2 belongs to the other sensor, so register 16 is never written.
                Write(app, "IPBox", "ipBtn", 2);
                Assert.Equal("当前id重复", app.Message());
                Assert.Equal(1, Ui.Do(() => app.Get<UITextBox>("IPBox").IntValue));
                Assert.Null(app.Line.Value(1, 16));
                // A new id renames the tile and its chart legend.
                Write(app, "IPBox", "ipBtn", 5);
                Assert.Equal(5, app.Line.Value(1, 16));
                Assert.Equal(5, set.id);
                Assert.Equal("5号传感器", app.Tiles[0].SensorName);
                Assert.Equal("No.5", app.Tiles[0].scatter.LegendText);
            }
        }

        internal static void Write(App app, string box, string button, double value)
        {
            Ui.Do(() =>
            {
                app.Get<UIComboBox>("uiComboBox1").Focus();
                app.Get<UITextBox>(box).Focus();
                app.Get<UITextBox>(box).DoubleValue = value;
            });
            // Posted because the click may open a modal message box. The empty Do returns once the
            // click has finished or a modal loop is pumping messages.
            Ui.Post(() => app.Get<UISymbolButton>(button).PerformClick());
            Ui.Do(() => { });
        }

        [Fact]
        public void ZeroAndCancelZeroReadTheZeroBack()
        {
            using (var app = App.Connected(1))
            {
                app.Search();
                var set = app.Tiles[0].SensorSet;
                app.Click("uiButton6");
                // The zero is taken from the current reading, inside the simulator's 6500 to
                // 13500.
                Assert.InRange(set.zero_value, 6500, 13500);
                Assert.Equal(app.Line.Value(1, 11), set.zero_value);
                // The box shows the zero in mm, e.g. 10000 as 100.00.
                Assert.Equal(set.zero_value / 100.0, Ui.Do(() => app.Get<UITextBox>("ZEROBox").DoubleValue), 2);
                app.Click("uiButton10");
                Assert.Equal("取消调零成功！", app.Message());
                Assert.Equal(0, app.Line.Value(1, 11));
                Assert.Equal(0, set.zero_value);
            }
        }

        [Fact]
        public void ResetWritesTheResetRegisterAndReloadsTheSensor()
        {
            using (var app = App.Connected(1))
            {
                app.Search();
                // Cleared so that the check after the reset shows the settings were read back.
                Ui.Do(() => app.Get<UIComboBox>("GZMSBox").SelectedIndex = -1);
                app.Click("uiButton9");
                Assert.Equal("复位成功", app.Message());
                Assert.Equal(0, app.Line.Value(1, 15));
                Assert.Equal(0, Ui.Do(() => app.Get<UIComboBox>("GZMSBox").SelectedIndex));
                Assert.Equal("1号传感器", app.Tiles[0].SensorName);
            }
        }

        [Fact]
        public void CommonSettingsChangeBaudRateAndParityThenSearchAgain()
        {
            using (var app = App.Connected(1, 2))
            {
                app.Search();
                // Posted because the common settings dialog is modal.
                Ui.Post(() => app.Get<UIButton>("uiButton7").PerformClick());
                var dialog = Ui.WaitFor(() => Application.OpenForms.OfType<CommonSetWin>().FirstOrDefault());
                Ui.Post(() =>
                {
                    Ui.Get<ComboBox>(dialog, "baudBox").SelectedItem = "19200";
                    Ui.Get<ComboBox>(dialog, "parityBox").SelectedItem = "Even";
                    Ui.Get<Button>(dialog, "confirmButton").PerformClick();
                });
                app.WaitForSearch();
                foreach (int id in new[] { 1, 2 })
                {
                    // Both sensors get the new baud rate in register 14 and the parity in register
                    // 15 (Parity.Even is 2). The port is then reopened with them and the search is
                    // run again.
                    Assert.Equal(19200, app.Line.Value(id, 14));
                    Assert.Equal(2, app.Line.Value(id, 15));
                }
                var port = app.Get<SerialPort>("serialPort");
                Assert.Equal(19200, port.BaudRate);
                Assert.Equal(System.IO.Ports.Parity.Even, port.Parity);
                Assert.Equal(2, app.Tiles.Length);
            }
        }

        [Fact]
        public void ExportWritesEachSensorsTimesAndValues()
        {
            using (var app = App.Connected(1))
            {
                app.Search();
                var tile = app.Tiles[0];
                app.SingleRead();
                app.SingleRead();
                string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xlsx");
                Ui.Post(() => app.Get<UIButton>("uiButton8").PerformClick());
                // The save dialog is driven through its private fields.
                var dialog = Ui.WaitFor(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "DialogForm"));
                Ui.Do(() =>
                {
                    var save = Ui.Get<SaveFileDialog>(dialog, "owner");
                    Ui.Get<ComboBox>(save, "fileNameComboBox").Text = file;
                    Ui.Get<Button>(save, "openSaveButton").PerformClick();
                });
                Assert.Equal("导出成功！", app.Message());
                using (var package = new ExcelPackage(new FileInfo(file)))
                {
                    var sheet = package.Workbook.Worksheets["数据"];
                    Assert.Equal("时间", sheet.Cells[1, 1].Text);
                    Assert.Equal("1号传感器", sheet.Cells[1, 2].Text);
                    // Row 1 holds the headers; rows 2 and 3 hold the two readings.
                    for (int i = 0; i < 2; i++)
                    {
                        Assert.Equal(tile.ExcelX[i], sheet.Cells[i + 2, 1].Text);
                        Assert.Equal(tile.ExcelY[i], sheet.Cells[i + 2, 2].Text);
                    }
                }
                File.Delete(file);
            }
        }

        [Fact]
        public void ChartToolsShowTheCrosshairFitAndFollow()
        {
            using (var app = App.Connected(1))
            {
                app.Search();
                var tile = app.Tiles[0];
                app.SingleRead();
                app.SingleRead();
                var plot = app.Get<FormsPlot>("plot");
                var cross = app.Get<UICheckBox>("CrossCheckBox");
                var readout = app.Get<UILabel>("dataXYBox");
                // OnMouseMove is protected; the move goes to the plot's centre.
                Action move = () => Ui.Call(plot, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, plot.Width / 2, plot.Height / 2, 0));

                Ui.Do(() => cross.Checked = true);
                Ui.Do(move);
                Assert.True(app.Get<ScottPlot.Plottables.Crosshair>("Crosshair").IsVisible);
                Assert.StartsWith("时间：", Ui.Do(() => readout.Text));
                Assert.Contains(" - 距离：", Ui.Do(() => readout.Text));
                Ui.Do(() => cross.Checked = false);
                Ui.Do(move);
                Assert.False(app.Get<ScottPlot.Plottables.Crosshair>("Crosshair").IsVisible);
                Assert.Equal("", Ui.Do(() => readout.Text));

                // Fitting stops the time following and spans both points; the follow button turns
                // both back on.
                app.Click("uiSymbolButton1");
                Assert.False(app.Get<bool>("ReadTime"));
                var range = plot.Plot.Axes.Bottom.Range;
                Assert.True(range.Min <= tile.DataX[0].ToOADate() && tile.DataX[1].ToOADate() <= range.Max);
                Ui.Do(() => app.Get<UICheckBox>("dataFollowBox").Checked = false);
                app.Click("uiSymbolButton2");
                Assert.True(app.Get<bool>("ReadTime"));
                Assert.True(Ui.Do(() => app.Get<UICheckBox>("dataFollowBox").Checked));
            }
        }
    }
}
