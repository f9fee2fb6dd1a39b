/*
 * Stands in for SunnyUI's dialog helpers, with SunnyUI's signatures: message boxes, and a small
 * modal form that asks for one string.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Sunny.UI
{
    public static class UIDialogs
    {
        /// <summary>
        /// Shows a plain Windows message box titled with the form's Text, where SunnyUI shows its
        /// own styled message form.
        /// </summary>
        public static void ShowWarningDialog(this Form form, string msg)
        {
            MessageBox.Show(form, msg, form.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public static void ShowInfoDialog(this Form form, string msg)
        {
            MessageBox.Show(form, msg, form.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public static void ShowErrorDialog(this Form form, string msg)
        {
            MessageBox.Show(form, msg, form.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static bool InputStringDialog(this Form form, ref string value, bool checkEmpty = true, string desc = "")
        {
            using (var dialog = new Form { ClientSize = new Size(360, 110), FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent, Text = form.Text })
            {
                var box = new TextBox { Text = value, Bounds = new Rectangle(12, 36, 336, 24) };
                var ok = new Button { Text = "OK", Bounds = new Rectangle(192, 72, 75, 28) };
                var cancel = new Button { Text = "Batal", Bounds = new Rectangle(273, 72, 75, 28), DialogResult = DialogResult.Cancel };
                ok.Click += (s, e) => { if (!checkEmpty || box.Text.Trim().Length > 0) dialog.DialogResult = DialogResult.OK; };
                dialog.Controls.AddRange(new Control[] { new Label { Text = desc, Bounds = new Rectangle(12, 10, 336, 20) }, box, ok, cancel });
                dialog.AcceptButton = ok;
                dialog.CancelButton = cancel;
                if (dialog.ShowDialog(form) != DialogResult.OK) return false;
                value = box.Text;
                return true;
            }
        }
    }
}
