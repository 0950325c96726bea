namespace PointLaserUserSoftware.DataSource
{
    /// <summary>
    /// One sensor's settings. No command reads the measuring range from a sensor, so the range
    /// values are those of the 100±35mm model (uiComboBox2 index 3).
    /// </summary>
    public class SensorSet
    {
        public SensorSet(byte id)
        {
            this.id = id;
        }

        public byte id;
        public bool selected;
        /// <summary>Raw counts per mm.</summary>
        public int dividend = 100;
        public int yc_value;
        public int up_limit_value;
        public int lower_limit_value;
        public int zero_value;
        public int XSMS_mode;
        /// <summary>Index of the measuring range in uiComboBox2.</summary>
        public int lc_value = 3;
        /// <summary>Start and end of the measuring range, in hundredths of a mm.</summary>
        public int startVal = 6500;
        public int endVal = 13500;
        /// <summary>Largest edge value, in mm.</summary>
        public double span = 70;
    }
}
