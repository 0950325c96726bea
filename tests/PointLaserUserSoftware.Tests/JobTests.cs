using System.Linq;
using System.Windows.Forms;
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
                Assert.Contains("无法打开串口", app.Connect(app.Line.Port + "-missing"));
                Assert.Null(app.Connect(app.Line.Port));
                Assert.True(Ui.Do(() => app.Get<System.IO.Ports.SerialPort>("serialPort").IsOpen));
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
                Assert.Equal(new byte[] { 1, 3 }, app.Tiles.Select(t => t.SensorSet.id));
                Assert.All(app.Tiles, t => Assert.True(t.Status));
                Assert.True(app.Tiles[0].SensorSet.selected);
                Assert.Equal(1, Ui.Do(() => app.Get<UITextBox>("IPBox").IntValue));
                Assert.Equal(3, Ui.Do(() => app.Get<UIComboBox>("uiComboBox2").SelectedIndex));
                Assert.Equal(0, Ui.Do(() => app.Get<UIComboBox>("GZMSBox").SelectedIndex));
            }
        }
    }
}
