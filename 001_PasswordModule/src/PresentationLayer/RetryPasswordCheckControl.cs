/*
 * Provides the view for repeating the device password check: its button runs the presenter's check
 * again and stays disabled while that check is in progress.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using PasswordModule.ApplicationLayer;

namespace PasswordModule.PresentationLayer
{
    public class RetryPasswordCheckControl : UserControl, IPasswordControl
    {
        private readonly PasswordPresenter _presenter;

        private IContainer components;
        private NButton RetryButton;
        private Label RetryLabel;

        public RetryPasswordCheckControl(PasswordPresenter presenter)
        {
            InitializeComponent();
            _presenter = presenter;
        }

        public bool CanWritePassword
        {
            // The presenter can switch the button through this property, independent of the click
            // handler.
            get => RetryButton.Enabled;
            set
            {
                if (IsDisposed)
                    return;

                RetryButton.Enabled = value;
            }
        }

        private async void OnRetryButtonClick(object sender, EventArgs e)
        {
            try
            {
                // Disabling first keeps a second click from starting an overlapping check.
                RetryButton.Enabled = false;
                await _presenter.CheckDevicePassword(System.Threading.CancellationToken.None);

            }
            finally
            {
                // The check may replace this view through the host, which disposes it, so the
                // button is re-enabled only if the control is still alive.
                if (!IsDisposed)
                {
                    RetryButton.Enabled = true;
                }
            }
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
            var resources = new ComponentResourceManager(typeof(RetryPasswordCheckControl));
            RetryButton = new NButton();
            RetryLabel = new Label();
            SuspendLayout();
            //
            // RetryButton
            //
            resources.ApplyResources(RetryButton, "RetryButton");
            RetryButton.Name = "RetryButton";
            RetryButton.UseVisualStyleBackColor = false;
            RetryButton.Click += OnRetryButtonClick;
            //
            // RetryLabel
            //
            resources.ApplyResources(RetryLabel, "RetryLabel");
            RetryLabel.Name = "RetryLabel";
            //
            // RetryPasswordCheckControl
            //
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(RetryLabel);
            Controls.Add(RetryButton);
            Name = "RetryPasswordCheckControl";
            ResumeLayout(false);
        }
    }
}
