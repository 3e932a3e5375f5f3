/*
 * A modal dialog that asks for the device password and closes with OK only when the presenter's
 * asynchronous check accepts it. The OK button has no DialogResult of its own, so a click does not
 * close the form. OnOkClick awaits CheckPasswordAsync and sets DialogResult only on success,
 * leaving the dialog open for another try otherwise. Callers show it through ShowPasswordDialog
 * and read the entered text from UserPassword.
 */
using System;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.PresentationLayer.Views
{
    /// <summary>
    /// Окно ввода пароля устройства: OK закрывает окно только тогда, когда устройство приняло
    /// пароль.
    /// </summary>
    internal sealed class PasswordMatchForm : NForm, IPasswordForm
    {
        private readonly PasswordFormPresenter _presenter;
        private readonly TextBox _password = new TextBox { Dock = DockStyle.Top, UseSystemPasswordChar = true };
        /// <summary>
        /// Unlike Cancel, OK has no DialogResult, so the click handler alone decides whether the
        /// form closes.
        /// </summary>
        private readonly Button _ok = new Button { Text = Resources.Ok, Dock = DockStyle.Right };
        private readonly Button _cancel = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };

        public PasswordMatchForm(PasswordFormPresenter presenter)
        {
            _presenter = presenter ?? throw new ArgumentNullException(nameof(presenter));
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            Width = 320;
            Height = 130;
            var label = new Label { Text = Resources.WritePassword, Dock = DockStyle.Top, Height = 20 };
            var buttons = new Panel { Dock = DockStyle.Bottom, Height = 28 };
            buttons.Controls.Add(_ok);
            buttons.Controls.Add(_cancel);
            // Docking runs from the last added control back: the label takes the top edge first,
            // the text box goes under it, and the button panel takes the bottom.
            Controls.Add(buttons);
            Controls.Add(_password);
            Controls.Add(label);
            AcceptButton = _ok;
            CancelButton = _cancel;
            _ok.Click += OnOkClick;
        }

        public string UserPassword => _password.Text;

        public DialogResult ShowPasswordDialog(IWin32Window parent) => ShowDialog(parent);

        private async void OnOkClick(object sender, EventArgs e)
        {
            // OK is disabled while the check runs so a second click cannot start a parallel check;
            // the finally block re-enables it even when the check throws.
            _ok.Enabled = false;
            try
            {
                if (await _presenter.CheckPasswordAsync(_password.Text, this))
                {
                    // Setting DialogResult on a modal form closes it; after a failed check nothing
                    // is set and the user can try again.
                    DialogResult = DialogResult.OK;
                }
            }
            finally
            {
                _ok.Enabled = true;
            }
        }
    }
}
