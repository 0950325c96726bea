// Stand-in for ScottPlot.WinForms' FormsPlot: a Control that implements ScottPlot's IPlotControl
// over the served ScottPlot core and paints the plot as an image at the control's size.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace ScottPlot.WinForms
{
    public class FormsPlot : Control, IPlotControl
    {
        public FormsPlot()
        {
            DoubleBuffered = true;
            Plot = new Plot();
            Menu = new PlotMenu();
            UserInputProcessor = new Interactivity.UserInputProcessor(this);
        }

        public Plot Plot { get; private set; }

        public IMultiplot Multiplot { get; set; }

        public Interactivity.UserInputProcessor UserInputProcessor { get; }

        public IPlotMenu Menu { get; set; }

        public SkiaSharp.GRContext GRContext => null;

        public float DisplayScale { get; set; } = 1;

        public float DetectDisplayScale() => DisplayScale;

        public void Reset() => Reset(new Plot());

        public void Reset(Plot plot)
        {
            Plot = plot;
            Refresh();
        }

        public void ShowContextMenu(Pixel position) => Menu.ShowContextMenu(position);

        /// <summary>
        /// This stub leaves the cursor as it is, while ScottPlot's FormsPlot changes the control's
        /// cursor.
        /// </summary>
        public void SetCursor(ScottPlot.Cursor cursor) { }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (Width < 1 || Height < 1)
            {
                return;
            }
            byte[] png = Plot.GetImage(Width, Height).GetImageBytes();
            using (var stream = new MemoryStream(png))
            using (var image = System.Drawing.Image.FromStream(stream))
            {
                e.Graphics.DrawImage(image, 0, 0);
            }
        }

        // Mono gives the mouse wheel to the focused control, so the chart takes the focus when it is clicked.
        protected override void OnMouseDown(MouseEventArgs e)
        {
            Focus();
            base.OnMouseDown(e);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            Invalidate();
        }

        private class PlotMenu : IPlotMenu
        {
            public List<ContextMenuItem> ContextMenuItems { get; } = new List<ContextMenuItem>();

            public void Reset() => Clear();

            public void Clear() => ContextMenuItems.Clear();

            public void Add(string label, Action<Plot> action) =>
                ContextMenuItems.Add(new ContextMenuItem { Label = label, OnInvoke = action });

            public void AddSeparator() => ContextMenuItems.Add(new ContextMenuItem { IsSeparator = true });

            /// <summary>
            /// Nothing is shown here, whereas ScottPlot's FormsPlot pops up a context menu.
            /// </summary>
            public void ShowContextMenu(Pixel position) { }
        }
    }
}
