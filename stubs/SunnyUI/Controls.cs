// Stand-in for the SunnyUI controls that PointLaserUserSoftware uses: each is a thin subclass of
// the matching Windows Forms control, which does the work.
using System;
using System.Globalization;
using System.Windows.Forms;

namespace Sunny.UI
{
    public class UIPanel : Panel { }

    public class UIButton : Button { }

    public class UISymbolButton : Button { }

    public class UILabel : Label { }

    public class UICheckBox : CheckBox { }

    public class UIComboBox : ComboBox
    {
        public UIComboBox()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
        }
    }

    /// <summary>
    /// A numeric text box: the value is kept within Minimum..Maximum and shown with DecimalPlaces
    /// decimals.
    /// </summary>
    public class UITextBox : TextBox
    {
        public double Minimum { get; set; } = int.MinValue;

        public double Maximum { get; set; } = int.MaxValue;

        public int DecimalPlaces { get; set; }

        public double DoubleValue
        {
            get
            {
                double.TryParse(Text, NumberStyles.Float, CultureInfo.InvariantCulture, out double value);
                return Math.Max(Minimum, Math.Min(Maximum, value));
            }
            set
            {
                value = Math.Max(Minimum, Math.Min(Maximum, value));
                Text = value.ToString("F" + DecimalPlaces, CultureInfo.InvariantCulture);
            }
        }

        public int IntValue
        {
            get => (int)Math.Round(DoubleValue);
            set => DoubleValue = value;
        }
    }
}
