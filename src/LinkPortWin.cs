using System;
using System.IO.Ports;
using System.Windows.Forms;

namespace PointLaserUserSoftware
{
    /// <summary>
    /// The connection dialog: opens the given port with the chosen name, baud rate and parity.
    /// </summary>
    public class LinkPortWin : Form
    {
        private readonly SerialPort serialPort;
        // Editable, as a serial device may be missing from the list of port names.
        private readonly ComboBox portBox = new ComboBox { Left = 100, Top = 20, Width = 220 };
        private readonly ComboBox baudBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Left = 100, Top = 60, Width = 220 };
        private readonly ComboBox parityBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Left = 100, Top = 100, Width = 220 };
        private readonly Button connectButton = new Button { Text = "连接", Left = 100, Top = 140, Width = 100 };
        private readonly Label errorLabel = new Label { Left = 20, Top = 175, Width = 320, Height = 40, ForeColor = System.Drawing.Color.Red };

        public LinkPortWin(SerialPort serialPort)
        {
            this.serialPort = serialPort;
            Text = "连接串口";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new System.Drawing.Size(350, 220);
            Controls.Add(new Label { Text = "串口", Left = 20, Top = 23, Width = 70 });
            Controls.Add(new Label { Text = "波特率", Left = 20, Top = 63, Width = 70 });
            Controls.Add(new Label { Text = "校验位", Left = 20, Top = 103, Width = 70 });
            Controls.AddRange(new Control[] { portBox, baudBox, parityBox, connectButton, errorLabel });
            portBox.Items.AddRange(SerialPort.GetPortNames());
            portBox.Text = serialPort.PortName;
            CommonSetWin.AddItems(baudBox, parityBox);
            // A baud rate that is not in BaudRates gives -1, so the first entry is used instead
            // and the connect handler always has an index it can look up.
            baudBox.SelectedIndex = Math.Max(0, Array.IndexOf(CommonSetWin.BaudRates, serialPort.BaudRate));
            parityBox.SelectedIndex = Math.Max(0, Array.IndexOf(CommonSetWin.Parities, serialPort.Parity));
            connectButton.Click += ConnectButton_Click;
        }

        private void ConnectButton_Click(object sender, EventArgs e)
        {
            try
            {
                // SerialPort refuses a new PortName while open, so an open port is closed before
                // the new settings go in.
                if (serialPort.IsOpen)
                {
                    serialPort.Close();
                }
                // Trimmed because the box is editable and typed names may carry spaces.
                serialPort.PortName = portBox.Text.Trim();
                serialPort.BaudRate = CommonSetWin.BaudRates[baudBox.SelectedIndex];
                serialPort.Parity = CommonSetWin.Parities[parityBox.SelectedIndex];
                serialPort.Open();
                // Set only after Open succeeds; any failure lands in the label and leaves the
                // dialog up for another try.
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                errorLabel.Text = "无法打开串口：" + ex.Message;
            }
        }
    }
}
