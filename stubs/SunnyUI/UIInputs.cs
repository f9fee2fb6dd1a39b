/*
 * Stands in for SunnyUI's label, check box and text box. The text box of Type Integer takes digits
 * only and gives them as IntValue.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Sunny.UI
{
    public class UILabel : Label
    {
        public UIStyle Style { get; set; }
        public Rectangle ZoomScaleRect { get; set; }
    }

    public class UICheckBox : CheckBox
    {
        /// <summary>
        /// This stub's check box color is the control's ForeColor, so it also colors the caption
        /// text; in SunnyUI it colors only the box.
        /// </summary>
        public Color CheckBoxColor { get => ForeColor; set => ForeColor = value; }
        public UIStyle Style { get; set; }
        public Rectangle ZoomScaleRect { get; set; }
    }

    public class UITextBox : TextBox
    {
        public enum UIEditType
        {
            String,
            Integer
        }

        public Color ButtonFillColor { get; set; }
        public Color ButtonFillHoverColor { get; set; }
        public Color ButtonFillPressColor { get; set; }
        public Color ButtonRectColor { get; set; }
        public Color ButtonRectHoverColor { get; set; }
        public Color ButtonRectPressColor { get; set; }
        public Color FillColor2 { get; set; }
        public Color RectColor { get; set; }
        public Color ScrollBarColor { get; set; }
        public bool ShowText { get; set; }
        public UIStyle Style { get; set; }
        public ContentAlignment TextAlignment { get; set; }
        public UIEditType Type { get; set; }
        public string Watermark { get; set; }
        public Rectangle ZoomScaleRect { get; set; }

        public int IntValue
        {
            get => int.TryParse(Text, out var value) ? value : 0;
            set => Text = value.ToString();
        }

        protected override void OnTextChanged(System.EventArgs e)
        {
            if (Type == UIEditType.Integer && !Text.All(char.IsDigit))
            {
                Text = new string(Text.Where(char.IsDigit).ToArray());
                SelectionStart = Text.Length;
                return;
            }
            base.OnTextChanged(e);
        }
    }
}
