/*
 * Tests the sensor protocol rules: Modbus CRC framing, the command frames the form sends, how
 * readings are formatted, how error replies are read, and what happens when a sensor stops
 * answering. The serial tests open the simulator's end of the line that App.Connected sets up.
 * They run the form's private methods on the UI thread through Ui.Do and Ui.Call, then read or
 * write raw bytes at that end.
 */
using System.IO.Ports;
using System.Threading;
using PointLaserUserSoftware.Controls;
using PointLaserUserSoftware.Data;
using PointLaserUserSoftware.DataSource;
using PointLaserUserSoftware.Utils;
using Sunny.UI;
using Xunit;

namespace PointLaserUserSoftware.Tests
{
    public class RuleTests
    {
        [Fact]
        public void FramesCarryTheModbusCrcLowByteFirst()
        {
            byte[] read = { 0x01, 0x04, 0x00, 0x00, 0x00, 0x02 };
            Assert.Equal(0xCB71, ModbusCRC.CalculateCRC16(read));
            byte[] frame = PortDataUtil.GenerateCRC(read);
            // The CRC 0xCB71 is appended low byte first, giving 0x71 then 0xCB.
            Assert.Equal(new byte[] { 0x01, 0x04, 0x00, 0x00, 0x00, 0x02, 0x71, 0xCB }, frame);
            Assert.True(PortDataUtil.CheckCRC(frame));
            // Changing any single payload byte must make the stored CRC fail the check.
            frame[3] = 0x01;
            Assert.False(PortDataUtil.CheckCRC(frame));
            // IntToByte puts the least significant byte first.
            Assert.Equal(new byte[] { 0x04, 0x03, 0x02, 0x01 }, PortDataUtil.IntToByte(0x01020304));

            using (var app = App.Connected())
            using (var sensorEnd = new SerialPort(app.Line.SimEnd) { ReadTimeout = 2000 })
            {
                sensorEnd.Open();
                // The frame read back shows the third argument (3) as the address and the first
                // (0x0B) as the start register, with 2 registers read by function 0x04.
                Ui.Do(() => Ui.Call(app.Form, "SendQueryCommandById", (byte)0x0B, (byte)2, (byte)3));
                Assert.Equal(PortDataUtil.GenerateCRC(new byte[] { 3, 0x04, 0, 0x0B, 0, 2 }), Read(sensorEnd, 8));
                // SendCommand's frame starts with 4, the IPBox value, rather than an address
                // passed in its arguments.
                Ui.Do(() => app.Get<UITextBox>("IPBox").IntValue = 4);
                Ui.Do(() => Ui.Call(app.Form, "SendCommand", (byte)1, (byte)1, (byte)2, new byte[] { 0, 2 }, 0));
                Assert.Equal(PortDataUtil.GenerateCRC(new byte[] { 4, 0x10, 0, 1, 0, 1, 2, 0, 2 }), Read(sensorEnd, 11));
            }
        }

        /// <summary>
        /// Blocks for each byte, so a frame shorter than count throws once ReadTimeout expires and
        /// fails the test.
        /// </summary>
        internal static byte[] Read(SerialPort port, int count)
        {
            var data = new byte[count];
            for (int i = 0; i < count; i++)
            {
                data[i] = (byte)port.ReadByte();
            }
            return data;
        }

        [Fact]
        public void DataProcessFormatsEachDisplayMode()
        {
            var tile = new SensorControl(new SensorSet(1));
            string Show(string mode) => (string)Ui.Call(typeof(Form1), "DataProcess", tile, mode);
            // A tile with no data yet formats as an empty string.
            Assert.Equal("", Show("实际距离"));
            tile.data = 12345;
            tile.SensorSet.zero_value = 500;
            // 12345 is shown as 123.45mm; "显示距离" then subtracts the zero value of 500 to give
            // 118.45.
            Assert.Equal("123.45mm", Show("实际距离"));
            Assert.Equal("118.45mm", Show("显示距离"));
            tile.SensorSet.XSMS_mode = 1;
            Assert.Equal("71.55mm", Show("显示距离"));
            tile.SensorSet.XSMS_mode = 2;
            Assert.Equal("58.45mm", Show("显示距离"));
        }

        [Fact]
        public void AReplyThatDiffersIsReadAsTheSensorsErrorCode()
        {
            using (var app = App.Connected())
            using (var sensorEnd = new SerialPort(app.Line.SimEnd))
            {
                sensorEnd.Open();
                var codes = new (byte, string)[]
                {
                    (0x66, "设定值超出范围，请重新设置！"), (0x55, "传感器处于菜单界面，请退出后再进行设置！"),
                    (0x88, "与其他模式冲突，请重新设置！"), (0x77, "出现无效数据,请重新设置！"), (0x01, "设置失败,请重新设置！"),
                };
                foreach (var (code, message) in codes)
                {
                    // Address 1 followed by the error code does not match the expected echo, so
                    // validation fails and the code's message is shown.
                    sensorEnd.Write(new byte[] { 0x01, code }, 0, 2);
                    // The pause lets the bytes arrive before ValidateResByte reads them.
                    Thread.Sleep(100);
                    Assert.False(Ui.Do(() => (bool)Ui.Call(app.Form, "ValidateResByte", PortDataUtil.GenerateCRC(new byte[] { 1, 0x10, 0, 0x0C, 0, 2 }))));
                    Assert.Equal(message, app.Message());
                }
            }
        }

        [Fact]
        public void ASilentSensorIsReportedDisconnectedAndNothingChanges()
        {
            using (var app = App.Connected(1))
            {
                app.Search();
                var set = app.Tiles[0].SensorSet;
                // After the restart the sensor no longer answers.
                app.Line.Restart();
                JobTests.Write(app, "UPLIMITBox", "uplimitBtn", 130);
                Assert.Equal("此传感器断连！", app.Message());
                // The limit and the text box keep their old values when no reply arrives.
                Assert.Equal(0, set.up_limit_value);
                Assert.NotEqual(130, Ui.Do(() => app.Get<UITextBox>("UPLIMITBox").DoubleValue));
                app.Click("uiButton6");
                Assert.Equal("此传感器断连！", app.Message());
                Assert.Equal(0, set.zero_value);
            }
        }
    }
}
