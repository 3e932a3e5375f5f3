/*
 * Provides the form for a device that already has a password, with two separate actions. Reset
 * sends the current password typed in the reset box; change sends the confirmed new password
 * together with the old one. Text-change handlers keep each button enabled only while its inputs
 * are complete, and change also needs the new and confirm boxes to match exactly, with a mismatch
 * flagged on the confirm box. The presenter can turn writing off through CanWritePassword, which
 * the click handlers read after awaiting the presenter to decide whether to clear the box they
 * used.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using PasswordModule.ApplicationLayer;
using PasswordModule.Properties;

namespace PasswordModule.PresentationLayer
{
    public class ChangePasswordView : UserControl, IPasswordControl
    {
        private readonly PasswordPresenter _presenter;
        private bool _canWritePassword = true;

        private IContainer components;
        private GroupBox ChangePasswordGroup;
        private GroupBox ResetPasswordGroup;
        private Label CurrentPasswordToResetLabel;
        private TextBox ResetPasswordBox;
        private NButton ResetButton;
        private Label CurrentPasswordToChangeLabel;
        private NButton ChangeButton;
        private TextBox OldPasswordBox;
        private TextBox NewPasswordBox;
        private Label ConfirmPasswordToChangeLabel;
        private Label NewPasswordToChangeLabel;
        private TextBox ConfirmPasswordBox;
        private ErrorProvider ErrorProvider;

        public ChangePasswordView(PasswordPresenter presenter)
        {
            InitializeComponent();
            // InitializeComponent runs first, so the controls exist even when a null presenter
            // makes the constructor throw.
            _presenter = presenter ?? throw new ArgumentNullException(nameof(presenter));
        }

        public bool CanWritePassword
        {
            // Holds the value last set by the presenter, so the click handlers clear the field only
            // if the presenter left writing allowed.
            get => _canWritePassword;
            set
            {
                if (IsDisposed)
                    return;

                _canWritePassword = value;
                ResetButton.Enabled = value;
                // Setting true does not by itself enable change: the old password must be filled
                // in and the new one confirmed, so incomplete input keeps the button off.
                ChangeButton.Enabled = value && !string.IsNullOrEmpty(OldPasswordBox.Text) && IsNewPasswordConfirmed;
            }
        }

        private async void OnResetButtonClick(object sender, EventArgs e)
        {
            // The reset box is cleared only after the presenter finishes, and only if writing is
            // still allowed at that point; if the presenter turned writing off, the typed text
            // stays.
            await _presenter.ResetPassword(ResetPasswordBox.Text);

            if (CanWritePassword)
            {
                ResetPasswordBox.Text = string.Empty;
                ResetPasswordBox.Focus();
            }
        }

        private async void OnChangeButtonClick(object sender, EventArgs e)
        {
            // The confirm box's text is sent as the new password; it always equals the new box
            // while the button is enabled. Clearing the old-password box afterwards disables
            // change through that box's TextChanged handler.
            await _presenter.ChangePassword(ConfirmPasswordBox.Text, OldPasswordBox.Text);

            if (CanWritePassword)
            {
                OldPasswordBox.Text = string.Empty;
                OldPasswordBox.Focus();
            }
        }

        private void OnConfirmOrNewPasswordBoxTextChanged(object sender, EventArgs e)
        {
            ChangeButton.Enabled = !string.IsNullOrEmpty(OldPasswordBox.Text) && IsNewPasswordConfirmed;

            // With either box empty no mismatch is shown, so the error appears only once both
            // boxes have text.
            if (string.IsNullOrEmpty(NewPasswordBox.Text) || string.IsNullOrEmpty(ConfirmPasswordBox.Text))
            {
                ErrorProvider.SetError(ConfirmPasswordBox, "");
                return;
            }

            if (IsNewPasswordConfirmed)
            {
                ErrorProvider.SetError(ConfirmPasswordBox, "");
                return;
            }

            ErrorProvider.SetError(ConfirmPasswordBox, Resources.PasswordsNotMatchValidationError);
        }

        private void OnResetPasswordBoxTextChanged(object sender, EventArgs e)
        {
            // Enabled as soon as anything is typed; the content itself is not checked.
            ResetButton.Enabled = !string.IsNullOrEmpty(ResetPasswordBox.Text);
        }

        private void OnOldPasswordBoxTextChanged(object sender, EventArgs e)
        {
            ChangeButton.Enabled = !string.IsNullOrEmpty(OldPasswordBox.Text) && IsNewPasswordConfirmed;
        }

        /// <summary>
        /// Ordinal comparison, so case matters: "abc" and "ABC" do not count as confirmed.
        /// </summary>
        private bool IsNewPasswordConfirmed =>
            !string.IsNullOrEmpty(NewPasswordBox.Text) && string.Equals(NewPasswordBox.Text,
                ConfirmPasswordBox.Text, StringComparison.Ordinal);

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
            var resources = new ComponentResourceManager(typeof(ChangePasswordView));
            ChangePasswordGroup = new GroupBox();
            ConfirmPasswordToChangeLabel = new Label();
            NewPasswordToChangeLabel = new Label();
            ConfirmPasswordBox = new TextBox();
            CurrentPasswordToChangeLabel = new Label();
            ChangeButton = new NButton();
            OldPasswordBox = new TextBox();
            NewPasswordBox = new TextBox();
            ResetPasswordGroup = new GroupBox();
            ResetButton = new NButton();
            ResetPasswordBox = new TextBox();
            CurrentPasswordToResetLabel = new Label();
            ErrorProvider = new ErrorProvider(components);
            ChangePasswordGroup.SuspendLayout();
            ResetPasswordGroup.SuspendLayout();
            ((ISupportInitialize)ErrorProvider).BeginInit();
            SuspendLayout();
            //
            // ChangePasswordGroup
            //
            ChangePasswordGroup.Controls.Add(ConfirmPasswordToChangeLabel);
            ChangePasswordGroup.Controls.Add(NewPasswordToChangeLabel);
            ChangePasswordGroup.Controls.Add(ConfirmPasswordBox);
            ChangePasswordGroup.Controls.Add(CurrentPasswordToChangeLabel);
            ChangePasswordGroup.Controls.Add(ChangeButton);
            ChangePasswordGroup.Controls.Add(OldPasswordBox);
            ChangePasswordGroup.Controls.Add(NewPasswordBox);
            resources.ApplyResources(ChangePasswordGroup, "ChangePasswordGroup");
            ChangePasswordGroup.Name = "ChangePasswordGroup";
            ChangePasswordGroup.TabStop = false;
            //
            // ConfirmPasswordToChangeLabel
            //
            resources.ApplyResources(ConfirmPasswordToChangeLabel, "ConfirmPasswordToChangeLabel");
            ConfirmPasswordToChangeLabel.Name = "ConfirmPasswordToChangeLabel";
            //
            // NewPasswordToChangeLabel
            //
            resources.ApplyResources(NewPasswordToChangeLabel, "NewPasswordToChangeLabel");
            NewPasswordToChangeLabel.Name = "NewPasswordToChangeLabel";
            //
            // ConfirmPasswordBox
            //
            resources.ApplyResources(ConfirmPasswordBox, "ConfirmPasswordBox");
            ConfirmPasswordBox.Name = "ConfirmPasswordBox";
            ConfirmPasswordBox.UseSystemPasswordChar = true;
            ConfirmPasswordBox.TextChanged += OnConfirmOrNewPasswordBoxTextChanged;
            //
            // CurrentPasswordToChangeLabel
            //
            resources.ApplyResources(CurrentPasswordToChangeLabel, "CurrentPasswordToChangeLabel");
            CurrentPasswordToChangeLabel.Name = "CurrentPasswordToChangeLabel";
            //
            // ChangeButton
            //
            resources.ApplyResources(ChangeButton, "ChangeButton");
            ChangeButton.ButtonProperties.TooltipInfo.ContentText = "Изменить и записать пароль в прибор";
            ChangeButton.Name = "ChangeButton";
            ChangeButton.UseVisualStyleBackColor = false;
            ChangeButton.Click += OnChangeButtonClick;
            //
            // OldPasswordBox
            //
            resources.ApplyResources(OldPasswordBox, "OldPasswordBox");
            OldPasswordBox.Name = "OldPasswordBox";
            OldPasswordBox.UseSystemPasswordChar = true;
            OldPasswordBox.TextChanged += OnOldPasswordBoxTextChanged;
            //
            // NewPasswordBox
            //
            resources.ApplyResources(NewPasswordBox, "NewPasswordBox");
            NewPasswordBox.Name = "NewPasswordBox";
            NewPasswordBox.UseSystemPasswordChar = true;
            NewPasswordBox.TextChanged += OnConfirmOrNewPasswordBoxTextChanged;
            //
            // ResetPasswordGroup
            //
            ResetPasswordGroup.Controls.Add(ResetButton);
            ResetPasswordGroup.Controls.Add(ResetPasswordBox);
            ResetPasswordGroup.Controls.Add(CurrentPasswordToResetLabel);
            resources.ApplyResources(ResetPasswordGroup, "ResetPasswordGroup");
            ResetPasswordGroup.Name = "ResetPasswordGroup";
            ResetPasswordGroup.TabStop = false;
            //
            // ResetButton
            //
            resources.ApplyResources(ResetButton, "ResetButton");
            ResetButton.ButtonProperties.TooltipInfo.ContentText = "Сбросить пароль на приборе";
            ResetButton.Name = "ResetButton";
            ResetButton.UseVisualStyleBackColor = false;
            ResetButton.Click += OnResetButtonClick;
            //
            // ResetPasswordBox
            //
            resources.ApplyResources(ResetPasswordBox, "ResetPasswordBox");
            ResetPasswordBox.Name = "ResetPasswordBox";
            ResetPasswordBox.UseSystemPasswordChar = true;
            ResetPasswordBox.TextChanged += OnResetPasswordBoxTextChanged;
            //
            // CurrentPasswordToResetLabel
            //
            resources.ApplyResources(CurrentPasswordToResetLabel, "CurrentPasswordToResetLabel");
            CurrentPasswordToResetLabel.Name = "CurrentPasswordToResetLabel";
            //
            // ErrorProvider
            //
            ErrorProvider.BlinkStyle = ErrorBlinkStyle.NeverBlink;
            ErrorProvider.ContainerControl = this;
            resources.ApplyResources(ErrorProvider, "ErrorProvider");
            //
            // ChangePasswordView
            //
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(ResetPasswordGroup);
            Controls.Add(ChangePasswordGroup);
            Name = "ChangePasswordView";
            ChangePasswordGroup.ResumeLayout(false);
            ChangePasswordGroup.PerformLayout();
            ResetPasswordGroup.ResumeLayout(false);
            ResetPasswordGroup.PerformLayout();
            ((ISupportInitialize)ErrorProvider).EndInit();
            ResumeLayout(false);
        }
    }
}
