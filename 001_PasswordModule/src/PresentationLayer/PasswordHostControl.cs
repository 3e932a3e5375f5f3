/*
 * Holds whichever view the presenter currently shows. On Load it asks the presenter to check the
 * device password; the presenter then swaps views in through SetControl and reports problems
 * through ShowErrorMessage. SetControl keeps at most one child by disposing and removing the old
 * ones first.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces;
using Jalmenex.MessageBox;
using PasswordModule.ApplicationLayer;
using PasswordModule.Properties;

namespace PasswordModule.PresentationLayer
{
    public class PasswordHostControl : UserControl, IPasswordHostControl
    {
        private readonly PasswordPresenter _passwordPresenter;

        private IContainer components;

        public PasswordHostControl(PasswordPresenter passwordPresenter)
        {
            InitializeComponent();

            _passwordPresenter = passwordPresenter ?? throw new ArgumentNullException(nameof(passwordPresenter));

            Load += OnLoad;
        }

        #region Implementation of IPasswordHostControl

        public void SetControl(IPasswordControl control)
        {
            foreach (Control ce in Controls)
            {
                // Disposing each old view runs its own cleanup, such as NewPasswordControl
                // cancelling its token source.
                ce.Dispose();
            }

            Controls.Clear();

            // A view that is not a WinForms Control throws InvalidOperationException, and by then
            // the old views are already gone.
            Controls.Add((control as Control) ?? throw new InvalidOperationException(nameof(control)));
        }

        public void ShowErrorMessage(string message, string caption)
        {
            // Calls that arrive after disposal are ignored, so no message box is shown with a
            // disposed owner.
            if (IsDisposed)
                return;

            MessageBoxEx.Show(message, caption, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, this);
        }

        #endregion

        private async void OnLoad(object sender, EventArgs e)
        {
            // No cancellation token is passed, so closing the control does not stop the check.
            await _passwordPresenter.CheckDevicePassword(CancellationToken.None);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            AutoScaleMode = AutoScaleMode.Font;
        }
    }
}
