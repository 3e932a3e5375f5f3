/*
 * Small dialog that asks for a macro name. OK stays disabled until the box holds a non-blank
 * character, and MacroName returns the text trimmed.
 */
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;

namespace ProgramRelayFBD.Views
{
    /// <summary>
    /// Окно ввода имени нового макроса; OK доступна, когда имя не пустое.
    /// </summary>
    public class SaveMacroForm : NForm
    {
        private readonly TextBox _name = new TextBox { Dock = DockStyle.Top };
        private readonly Button _ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Right, Enabled = false };
        private readonly Button _cancel = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };

        public SaveMacroForm()
        {
            Text = "Имя макроса";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            Width = 360;
            Height = 120;
            Padding = new Padding(8);
            var buttons = new Panel { Dock = DockStyle.Bottom, Height = 28 };
            // Both buttons dock right, and the last one added is placed first, so Cancel sits at
            // the right edge and OK to its left.
            buttons.Controls.Add(_ok);
            buttons.Controls.Add(_cancel);
            Controls.Add(buttons);
            Controls.Add(_name);
            AcceptButton = _ok;
            CancelButton = _cancel;
            // Whitespace-only text keeps OK disabled, so the OK button cannot confirm a name that
            // would be empty after Trim.
            _name.TextChanged += (_, _) => _ok.Enabled = !string.IsNullOrWhiteSpace(_name.Text);
        }

        /// <summary>
        /// Введённое имя без пробелов по краям.
        /// </summary>
        public string MacroName => _name.Text.Trim();
    }
}
