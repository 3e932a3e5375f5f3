/*
 * Provides the form for writing a password to a device that has none. The user types the new
 * password twice, the write button is enabled only while both entries match, and a mismatch is
 * flagged on the confirm box. Clicking write passes the new password to the presenter, which can
 * also switch the button through CanWritePassword. A cancellation source is created with the
 * control, then cancelled and disposed when the control is disposed.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using PasswordModule.ApplicationLayer;
using PasswordModule.Properties;

namespace PasswordModule.PresentationLayer
{
    public class NewPasswordControl : UserControl, IPasswordControl
    {
        private readonly PasswordPresenter _presenter;
        private readonly CancellationTokenSource _cancellationTokenSource;

        private IContainer components;
        private Panel ConfirmPasswordPanel;
        private Label ConfirmPasswordLabel;
        private TextBox ConfirmPasswordBox;
        private Panel NewPasswordPanel;
        private Label NewPasswordLabel;
        private TextBox NewPasswordBox;
        private Panel PaddingPanel;
        private NButton WriteButton;
        private Panel ButtonPanel;
        private ErrorProvider ErrorProvider;

        public NewPasswordControl(PasswordPresenter presenter)
        {
            InitializeComponent();
            _presenter = presenter;
            Disposed += OnPasswordControlDisposed;

            _cancellationTokenSource = new CancellationTokenSource();
        }

        public bool CanWritePassword
        {
            // The button's enabled state is the property value, so typing in the boxes also
            // changes what the getter returns.
            get => WriteButton.Enabled;
            set
            {
                if (IsDisposed)
                    return;

                WriteButton.Enabled = value;
            }
        }

        private void OnPasswordControlDisposed(object? sender, EventArgs e)
        {
            try
            {
                // Cancel comes before Dispose; an ObjectDisposedException from a source that was
                // already disposed is ignored.
                _cancellationTokenSource.Cancel();
                _cancellationTokenSource.Dispose();
            }
            catch (ObjectDisposedException)
            {
                // ignore
            }
        }

        private void OnNewAndConfrimTextChanged(object sender, EventArgs e)
        {
            // Write is enabled only for a non-empty new password that matches the confirmation
            // exactly, character for character.
            WriteButton.Enabled = !string.IsNullOrEmpty(NewPasswordBox.Text) &&
                                  string.Equals(NewPasswordBox.Text, ConfirmPasswordBox.Text,
                                      StringComparison.Ordinal);

            // With either box empty no mismatch error is shown, so the warning waits until both
            // boxes have text.
            if (string.IsNullOrEmpty(NewPasswordBox.Text) || string.IsNullOrEmpty(ConfirmPasswordBox.Text))
            {
                ErrorProvider.SetError(ConfirmPasswordBox, "");
                return;
            }

            if (WriteButton.Enabled)
            {
                ErrorProvider.SetError(ConfirmPasswordBox, "");
            }
            else
            {
                ErrorProvider.SetError(ConfirmPasswordBox, Resources.PasswordsNotMatchValidationError);
            }
        }

        private async void OnWriteButtonClick(object? sender, EventArgs e)
        {
            // The new box's text is sent; the button is only enabled while it equals the confirm
            // box.
            await _presenter.WritePassword(NewPasswordBox.Text);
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
            var resources = new ComponentResourceManager(typeof(NewPasswordControl));
            ConfirmPasswordPanel = new Panel();
            ConfirmPasswordLabel = new Label();
            ConfirmPasswordBox = new TextBox();
            NewPasswordPanel = new Panel();
            NewPasswordLabel = new Label();
            NewPasswordBox = new TextBox();
            PaddingPanel = new Panel();
            WriteButton = new NButton();
            ButtonPanel = new Panel();
            ErrorProvider = new ErrorProvider(components);
            ConfirmPasswordPanel.SuspendLayout();
            NewPasswordPanel.SuspendLayout();
            ButtonPanel.SuspendLayout();
            ((ISupportInitialize)ErrorProvider).BeginInit();
            SuspendLayout();
            //
            // ConfirmPasswordPanel
            //
            resources.ApplyResources(ConfirmPasswordPanel, "ConfirmPasswordPanel");
            ConfirmPasswordPanel.Controls.Add(ConfirmPasswordLabel);
            ConfirmPasswordPanel.Controls.Add(ConfirmPasswordBox);
            ConfirmPasswordPanel.Name = "ConfirmPasswordPanel";
            //
            // ConfirmPasswordLabel
            //
            resources.ApplyResources(ConfirmPasswordLabel, "ConfirmPasswordLabel");
            ConfirmPasswordLabel.Name = "ConfirmPasswordLabel";
            ConfirmPasswordLabel.TextChanged += OnNewAndConfrimTextChanged;
            //
            // ConfirmPasswordBox
            //
            resources.ApplyResources(ConfirmPasswordBox, "ConfirmPasswordBox");
            ConfirmPasswordBox.Name = "ConfirmPasswordBox";
            ConfirmPasswordBox.UseSystemPasswordChar = true;
            ConfirmPasswordBox.TextChanged += OnNewAndConfrimTextChanged;
            //
            // NewPasswordPanel
            //
            resources.ApplyResources(NewPasswordPanel, "NewPasswordPanel");
            NewPasswordPanel.Controls.Add(NewPasswordLabel);
            NewPasswordPanel.Controls.Add(NewPasswordBox);
            NewPasswordPanel.Name = "NewPasswordPanel";
            //
            // NewPasswordLabel
            //
            resources.ApplyResources(NewPasswordLabel, "NewPasswordLabel");
            NewPasswordLabel.Name = "NewPasswordLabel";
            //
            // NewPasswordBox
            //
            resources.ApplyResources(NewPasswordBox, "NewPasswordBox");
            NewPasswordBox.Name = "NewPasswordBox";
            NewPasswordBox.UseSystemPasswordChar = true;
            NewPasswordBox.TextChanged += OnNewAndConfrimTextChanged;
            //
            // PaddingPanel
            //
            resources.ApplyResources(PaddingPanel, "PaddingPanel");
            PaddingPanel.Name = "PaddingPanel";
            //
            // WriteButton
            //
            resources.ApplyResources(WriteButton, "WriteButton");
            WriteButton.ButtonProperties.TooltipInfo.ContentText = Resources.WritePasswordToDevice;
            WriteButton.Name = "WriteButton";
            WriteButton.UseVisualStyleBackColor = false;
            WriteButton.Click += OnWriteButtonClick;
            //
            // ButtonPanel
            //
            ButtonPanel.Controls.Add(WriteButton);
            resources.ApplyResources(ButtonPanel, "ButtonPanel");
            ButtonPanel.Name = "ButtonPanel";
            //
            // ErrorProvider
            //
            ErrorProvider.BlinkStyle = ErrorBlinkStyle.NeverBlink;
            ErrorProvider.ContainerControl = this;
            resources.ApplyResources(ErrorProvider, "ErrorProvider");
            //
            // NewPasswordControl
            //
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(ButtonPanel);
            Controls.Add(ConfirmPasswordPanel);
            Controls.Add(NewPasswordPanel);
            Controls.Add(PaddingPanel);
            Name = "NewPasswordControl";
            ConfirmPasswordPanel.ResumeLayout(false);
            ConfirmPasswordPanel.PerformLayout();
            NewPasswordPanel.ResumeLayout(false);
            NewPasswordPanel.PerformLayout();
            ButtonPanel.ResumeLayout(false);
            ((ISupportInitialize)ErrorProvider).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
