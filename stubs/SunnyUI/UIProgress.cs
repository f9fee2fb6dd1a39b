/*
 * Stands in for SunnyUI's progress controls: a progress bar, and an indicator whose dots turn
 * while it is visible.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Sunny.UI
{
    public class UIProcessBar : ProgressBar
    {
        /// <summary>
        /// FillColor here only sets the ProgressBar's BackColor, which a visual-styled Windows
        /// progress bar does not paint, unlike SunnyUI's own drawn bar fill.
        /// </summary>
        public Color FillColor { get => BackColor; set => BackColor = value; }
        public Color RectColor { get; set; }
        public new UIStyle Style { get; set; }
        public Rectangle ZoomScaleRect { get; set; }
    }

    public class UIProgressIndicator : Control
    {
        private readonly Timer timer = new Timer { Interval = 100 };
        private int step;

        public UIProgressIndicator()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            timer.Tick += (s, e) => { step = (step + 1) % 8; Invalidate(); };
        }

        public UIStyle Style { get; set; }
        public Rectangle ZoomScaleRect { get; set; }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            timer.Enabled = Visible;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var radius = Math.Min(Width, Height) / 2 - 4;
            for (var i = 0; i < 8; i++)
            {
                var angle = i * Math.PI / 4;
                var x = (float)(Width / 2 + radius * Math.Cos(angle)) - 3;
                var y = (float)(Height / 2 + radius * Math.Sin(angle)) - 3;
                using (var brush = new SolidBrush(i == step ? ForeColor : Color.LightGray)) e.Graphics.FillEllipse(brush, x, y, 6, 6);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) timer.Dispose();
            base.Dispose(disposing);
        }
    }
}
