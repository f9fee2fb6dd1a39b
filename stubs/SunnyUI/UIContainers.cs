/*
 * Stands in for SunnyUI's containers: a panel with its fill and border colours, a split container,
 * a tab control that draws its own tabs (the designer sets OwnerDrawFixed), a context menu and a grid.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Sunny.UI
{
    public class UIPanel : Panel
    {
        public Color FillColor { get => BackColor; set => BackColor = value; }
        public Color FillColor2 { get; set; }
        public Color RectColor { get; set; }
        public UICornerRadiusSides RadiusSides { get; set; }
        public UIStyle Style { get; set; }
        public string TagString { get; set; }
        public ContentAlignment TextAlignment { get; set; }
        public Rectangle ZoomScaleRect { get; set; }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            using (var pen = new Pen(RectColor)) e.Graphics.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
        }
    }

    public class UISplitContainer : SplitContainer
    {
        public enum UICollapsePanel
        {
            None,
            Panel1,
            Panel2
        }

        public Color ArrowColor { get; set; }
        /// <summary>
        /// Only stored here, whereas SunnyUI draws a collapse button on the splitter for the chosen
        /// panel.
        /// </summary>
        public UICollapsePanel CollapsePanel { get; set; }
        public UIStyle Style { get; set; }
        public string TagString { get; set; }
        public Rectangle ZoomScaleRect { get; set; }
    }

    public class UITabControl : TabControl
    {
        public Color FillColor { get; set; } = Color.White;
        public string MainPage { get; set; }
        public UIStyle Style { get; set; }
        public Color TabSelectedForeColor { get; set; }
        public Color TabSelectedHighColor { get; set; }
        public Rectangle ZoomScaleRect { get; set; }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            var selected = e.Index == SelectedIndex;
            using (var brush = new SolidBrush(selected ? Color.White : FillColor)) e.Graphics.FillRectangle(brush, e.Bounds);
            if (selected)
                using (var brush = new SolidBrush(TabSelectedHighColor)) e.Graphics.FillRectangle(brush, e.Bounds.X, e.Bounds.Bottom - 4, e.Bounds.Width, 4);
            TextRenderer.DrawText(e.Graphics, TabPages[e.Index].Text, Font, e.Bounds, selected ? TabSelectedForeColor : Color.FromArgb(48, 48, 48),
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            base.OnDrawItem(e);
        }
    }

    public class UIContextMenuStrip : ContextMenuStrip
    {
        public UIStyle Style { get; set; }
        public Rectangle ZoomScaleRect { get; set; }
    }

    /// <summary>
    /// Adds nothing to DataGridView in this stub, whereas SunnyUI's grid applies its own theme
    /// colours to headers and rows.
    /// </summary>
    public class UIDataGridView : DataGridView
    {
    }
}
