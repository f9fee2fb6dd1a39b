/*
 * Stands in for SunnyUI's UIPage: a Form that draws its 35-pixel title bar in RectColor with the
 * page's Text when ShowTitle is on.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Sunny.UI
{
    public class UIPage : Form
    {
        public UIPage()
        {
            SetStyle(ControlStyles.ResizeRedraw, true);
        }

        public bool AllowShowTitle { get; set; }
        public bool ShowTitle { get; set; }
        public int PageIndex { get; set; }
        public int Symbol { get; set; }
        public UIStyle Style { get; set; }
        public Color RectColor { get; set; } = Color.FromArgb(80, 160, 255);

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (!ShowTitle) return;
            var title = new Rectangle(0, 0, ClientSize.Width, 35);
            using (var brush = new SolidBrush(RectColor)) e.Graphics.FillRectangle(brush, title);
            TextRenderer.DrawText(e.Graphics, Text, Font, title, Color.White, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
        }
    }
}
