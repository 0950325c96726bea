/*
 * Shows one sensor as a clickable tile with its name, distance and online status. The SensorName,
 * Distance and Status setters all write through SetText, so the polling thread can update them
 * without touching the labels directly. A click on any of the tile's labels is passed to the
 * tile's own OnClick, which raises SensorClick. The background colour changes only when
 * SelectSensor is called, so callers must call it after changing SensorSet.selected.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PointLaserUserSoftware.DataSource;

namespace PointLaserUserSoftware.Controls
{
    /// <summary>
    /// One tile per sensor in the sensor list: its name, last distance and online status.
    /// </summary>
    public class SensorControl : UserControl
    {
        private readonly Label nameLabel = new Label { Dock = DockStyle.Top, Height = 24, Font = new Font(Control.DefaultFont.FontFamily, 10, FontStyle.Bold) };
        private readonly Label distanceLabel = new Label { Dock = DockStyle.Fill, Font = new Font(Control.DefaultFont.FontFamily, 14), TextAlign = ContentAlignment.MiddleCenter };
        private readonly Label statusLabel = new Label { Dock = DockStyle.Bottom, Height = 22, TextAlign = ContentAlignment.MiddleRight };
        private bool status;

        public SensorSet SensorSet;
        /// <summary>The raw reading; -1 until the first reading arrives.</summary>
        public long data = -1;
        public List<string> ExcelX = new List<string>();
        public List<string> ExcelY = new List<string>();
        public List<DateTime> DataX = new List<DateTime>();
        public List<double> DataY = new List<double>();
        public ScottPlot.Plottables.Scatter scatter;
        public Action<SensorControl, bool> SensorClick;

        public SensorControl(SensorSet sensorSet)
        {
            SensorSet = sensorSet;
            Size = new Size(170, 100);
            Margin = new Padding(6);
            BorderStyle = BorderStyle.FixedSingle;
            // The Fill label is added first because docked controls are laid out starting from the
            // last one added. Top and Bottom therefore claim their strips first, and distanceLabel
            // fills what is left; in another order it would cover them.
            Controls.Add(distanceLabel);
            Controls.Add(statusLabel);
            Controls.Add(nameLabel);
            // The three labels cover the whole tile, so a click would never reach the tile without
            // this forwarding. Only the controls already added are hooked.
            foreach (Control c in Controls)
            {
                // Raises SensorClick, which passes this tile and false.
                c.Click += (s, e) => OnClick(e);
            }
            SensorName = sensorSet.id + "号传感器";
            // Setting the property, not the field, also sets the offline text before any reading
            // arrives.
            Status = false;
            SelectSensor();
        }

        public string SensorName
        {
            get => nameLabel.Text;
            set => SetText(nameLabel, value);
        }

        public string Distance
        {
            get => distanceLabel.Text;
            set => SetText(distanceLabel, value);
        }

        public bool Status
        {
            get => status;
            set
            {
                status = value;
                SetText(statusLabel, value ? "在线" : "离线");
            }
        }

        /// <summary>
        /// Marks the tile as selected or not, after SensorSet.selected.
        /// </summary>
        public void SelectSensor()
        {
            BackColor = SensorSet.selected ? Color.LightSkyBlue : Color.WhiteSmoke;
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            SensorClick?.Invoke(this, false);
        }

        // The polling thread sets the reading and status, so the label is updated on the UI thread.
        private void SetText(Label label, string text)
        {
            if (InvokeRequired)
            {
                // BeginInvoke queues the write on the UI thread and returns without waiting, so
                // the polling thread never blocks on the UI.
                BeginInvoke(new Action(() => label.Text = text));
            }
            else
            {
                label.Text = text;
            }
        }
    }
}
