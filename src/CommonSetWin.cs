using System;
using System.IO.Ports;
using System.Windows.Forms;

namespace PointLaserUserSoftware
{
    /// <summary>
    /// The common-settings dialog: baud rate and parity for every sensor on the line.
    /// </summary>
    public class CommonSetWin : Form
    {
        public static readonly int[] BaudRates = { 2400, 4800, 9600, 19200, 38400, 57600, 115200 };
        /// <summary>In the order of the parity register's values.</summary>
        public static readonly Parity[] Parities = { Parity.None, Parity.Odd, Parity.Even };

        private readonly ComboBox baudBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Left = 100, Top = 20, Width = 150 };
        private readonly ComboBox parityBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Left = 100, Top = 60, Width = 150 };
        private readonly Button confirmButton = new Button { Text = "确定", Left = 100, Top = 105, Width = 100 };
        private readonly int baudIndex;
        private readonly int parityIndex;

        /// <summary>Lists the baud rates and parities in the order of the arrays above.</summary>
        internal static void AddItems(ComboBox baudBox, ComboBox parityBox)
        {
            foreach (int rate in BaudRates)
            {
                baudBox.Items.Add(rate.ToString());
            }
            foreach (Parity p in Parities)
            {
                parityBox.Items.Add(p.ToString());
            }
        }

        /// <param name="apply">Called on confirm with the rate, the parity and their indexes; an
        /// index is -1 where the setting was left unchanged.</param>
        public CommonSetWin(int baudRate, Parity parity, Action<int, Parity, int, int> apply)
        {
            Text = "通用设置";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(300, 150);
            Controls.Add(new Label { Text = "波特率", Left = 20, Top = 23, Width = 70 });
            Controls.Add(new Label { Text = "校验位", Left = 20, Top = 63, Width = 70 });
            Controls.AddRange(new Control[] { baudBox, parityBox, confirmButton });
            AddItems(baudBox, parityBox);
            baudIndex = baudBox.SelectedIndex = Array.IndexOf(BaudRates, baudRate);
            parityIndex = parityBox.SelectedIndex = Array.IndexOf(Parities, parity);
            confirmButton.Click += (s, e) =>
            {
                Close();
                apply(BaudRates[baudBox.SelectedIndex], Parities[parityBox.SelectedIndex],
                    baudBox.SelectedIndex == baudIndex ? -1 : baudBox.SelectedIndex,
                    parityBox.SelectedIndex == parityIndex ? -1 : parityBox.SelectedIndex);
            };
        }
    }
}
