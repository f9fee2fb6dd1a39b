/*
 * Stands in for SunnyUI's UIComboTreeView: a combo box that drops down a tree whose nodes check
 * when CheckBoxes is on; its Text shows the checked nodes.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Sunny.UI
{
    public class UIComboTreeView : Control
    {
        private readonly TreeView tree = new TreeView { BorderStyle = BorderStyle.None };
        private readonly ToolStripControlHost host;
        private readonly ToolStripDropDown dropDown = new ToolStripDropDown { Padding = Padding.Empty };

        public UIComboTreeView()
        {
            SetStyle(ControlStyles.ResizeRedraw, true);
            host = new ToolStripControlHost(tree) { AutoSize = false, Margin = Padding.Empty };
            dropDown.Items.Add(host);
            tree.AfterCheck += (s, e) => Invalidate();
        }

        public TreeNodeCollection Nodes => tree.Nodes;
        public bool CheckBoxes { get => tree.CheckBoxes; set => tree.CheckBoxes = value; }
        public UIDropDownStyle DropDownStyle { get; set; }
        public Color FillColor { get => BackColor; set => BackColor = value; }
        public Color FillColor2 { get; set; }
        public Color RectColor { get; set; }
        public UIStyle Style { get; set; }
        public ContentAlignment TextAlignment { get; set; }
        /// <summary>
        /// Kept but never drawn in this stub, while SunnyUI shows the watermark when nothing is
        /// chosen.
        /// </summary>
        public string Watermark { get; set; }
        public Rectangle ZoomScaleRect { get; set; }

        public override string Text
        {
            get => string.Join("; ", tree.Nodes.Cast<TreeNode>().Where(n => n.Checked).Select(n => n.Text));
            set { }
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            host.Size = new Size(Width, 160);
            dropDown.Show(this, 0, Height);
            tree.Location = Point.Empty;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            using (var pen = new Pen(RectColor)) e.Graphics.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
            var textArea = new Rectangle(4, 0, Width - Padding.Right - 4, Height);
            TextRenderer.DrawText(e.Graphics, Text, Font, textArea, ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            var x = Width - Padding.Right / 2;
            var y = Height / 2;
            using (var brush = new SolidBrush(RectColor))
                e.Graphics.FillPolygon(brush, new[] { new Point(x - 6, y - 3), new Point(x + 6, y - 3), new Point(x, y + 4) });
        }
    }
}
