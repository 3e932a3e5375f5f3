/*
 * Modal progress dialog shown while online debugging starts on the device, with a marquee progress
 * bar and a cancel button. Closing the form with a Cancel result, from the button or the Escape
 * key, tells the presenter to cancel the start.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Views.OnlineDebugging
{
    using System.Drawing;
    using ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineDebugging;
    using ProgramRelayFBD.InfrastructureLayer.PresentationLayer.PropertyGrid;
    using ProgramRelayFBD.Properties;

    public sealed class StartOnlineDebugForm : Nevron.UI.WinForm.Controls.NForm
    {
        private readonly StartOnlineDebugPresenter _startOnlineDebugPresenter;

        public StartOnlineDebugForm(StartOnlineDebugPresenter startOnlineDebugPresenter)
        {
            _startOnlineDebugPresenter = startOnlineDebugPresenter;
            this.InitializeComponent();
            // Replaces the title set by the designer code with the localized resource text.
            this.Text = Resources.OnlineDebugging;
        }

        public void StartMarquee()
        {
            this.splitProgressBar1.StartMarquee();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Any close with a Cancel result triggers cancellation, whatever its source, while
            // other results close without notifying the presenter.
            if (this.DialogResult == DialogResult.Cancel)
            {
                _startOnlineDebugPresenter.Cancel();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.CancelButton = new System.Windows.Forms.Button();
            this.splitProgressBar1 = new Jalmenex.ControlLibrary.SplitProgressBar();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            //
            // label1
            //
            this.label1.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Padding = new System.Windows.Forms.Padding(8);
            this.label1.Size = new System.Drawing.Size(431, 101);
            this.label1.TabIndex = 4;
            this.label1.Text = "Запуск онлайн отладки на приборе ...";
            //
            // panel1
            //
            this.panel1.Controls.Add(this.CancelButton);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 60);
            this.panel1.Margin = new System.Windows.Forms.Padding(4);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(431, 41);
            this.panel1.TabIndex = 5;
            //
            // CancelButton
            //
            this.CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.CancelButton.Location = new System.Drawing.Point(332, 8);
            this.CancelButton.Margin = new System.Windows.Forms.Padding(4);
            this.CancelButton.Name = "CancelButton";
            this.CancelButton.Size = new System.Drawing.Size(88, 26);
            this.CancelButton.TabIndex = 0;
            this.CancelButton.Text = "Отмена";
            this.CancelButton.UseVisualStyleBackColor = true;
            //
            // splitProgressBar1
            //
            this.splitProgressBar1.BackgroundColor = System.Drawing.SystemColors.ControlLightLight;
            this.splitProgressBar1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.splitProgressBar1.IsMarqueePercent = true;
            this.splitProgressBar1.IsMarqueeStyle = true;
            this.splitProgressBar1.Location = new System.Drawing.Point(0, 52);
            this.splitProgressBar1.Margin = new System.Windows.Forms.Padding(4);
            this.splitProgressBar1.MarqueePercent = 40;
            this.splitProgressBar1.MarqueeWidth = 172;
            this.splitProgressBar1.Name = "splitProgressBar1";
            this.splitProgressBar1.ProgressColor = System.Drawing.Color.LightBlue;
            this.splitProgressBar1.Properties.Value = 50;
            this.splitProgressBar1.Size = new System.Drawing.Size(431, 8);
            this.splitProgressBar1.TabIndex = 6;
            this.splitProgressBar1.Text = "splitProgressBar1";
            //
            // StartOnlineDebugForm
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            base.CancelButton = this.CancelButton;
            this.ClientSize = new System.Drawing.Size(431, 101);
            this.Controls.Add(this.splitProgressBar1);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "StartOnlineDebugForm";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
#pragma warning disable L1009 // Заголовок диалогового окна должен отличаться от заголовка основного окна
            this.Text = "Онлайн отладка";
#pragma warning restore L1009 // Заголовок диалогового окна должен отличаться от заголовка основного окна
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel panel1;
        /// <summary>
        /// This field has the same name as the form's CancelButton property, which is why the
        /// designer code assigns that property through base.
        /// </summary>
        private System.Windows.Forms.Button CancelButton;
        private Jalmenex.ControlLibrary.SplitProgressBar splitProgressBar1;

        #endregion
    }
}
