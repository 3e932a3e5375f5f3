namespace ProgramRelayFBD
{
    partial class FirmwareForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FirmwareForm));
            progressProgramming = new Nevron.UI.WinForm.Controls.NProgressBar();
            buttonCancel = new Nevron.UI.WinForm.Controls.NButton();
            nRichTextLabel1 = new Nevron.UI.WinForm.Controls.NRichTextLabel();
            deviceCheckAfterUpdateLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)nRichTextLabel1).BeginInit();
            this.SuspendLayout();
            // 
            // progressProgramming
            // 
            resources.ApplyResources(progressProgramming, "progressProgramming");
            progressProgramming.Name = "progressProgramming";
            progressProgramming.Properties.ShowText = true;
            progressProgramming.Properties.Style = Nevron.UI.WinForm.Controls.ProgressBarStyle.Marquee;
            // 
            // buttonCancel
            // 
            resources.ApplyResources(buttonCancel, "buttonCancel");
            buttonCancel.Name = "buttonCancel";
            buttonCancel.UseVisualStyleBackColor = false;
            buttonCancel.Click += OnCancel;
            // 
            // nRichTextLabel1
            // 
            resources.ApplyResources(nRichTextLabel1, "nRichTextLabel1");
            nRichTextLabel1.FillInfo.Color = System.Drawing.Color.FromArgb(255, 255, 255);
            nRichTextLabel1.FillInfo.FillStyle = Nevron.UI.WinForm.Controls.FillStyle.SolidFill;
            nRichTextLabel1.Item.ContentAlign = System.Drawing.ContentAlignment.TopCenter;
            nRichTextLabel1.Item.Image = (System.Drawing.Image)resources.GetObject("nRichTextLabel1.Item.Image");
            nRichTextLabel1.Item.ImageSize = new Nevron.GraphicsCore.NSize(32, 32);
            nRichTextLabel1.Item.ImageSizeMode = Nevron.UI.ImageSizeMode.ActualSizeMeasure | Nevron.UI.ImageSizeMode.CropAtBounds;
            nRichTextLabel1.Item.Padding = new Nevron.UI.NPadding(3);
            nRichTextLabel1.Item.Style.FontInfo = new Nevron.UI.NThemeFontInfo("Verdana", 8.25F, Nevron.GraphicsCore.FontStyleEx.Regular);
            nRichTextLabel1.Item.Text = resources.GetString("nRichTextLabel1.Item.Text");
            nRichTextLabel1.Name = "nRichTextLabel1";
            nRichTextLabel1.ShadowInfo.Draw = false;
            // 
            // deviceCheckAfterUpdateLabel
            // 
            resources.ApplyResources(deviceCheckAfterUpdateLabel, "deviceCheckAfterUpdateLabel");
            deviceCheckAfterUpdateLabel.Name = "deviceCheckAfterUpdateLabel";
            // 
            // FirmwareForm
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            BackColor = System.Drawing.Color.White;
            ControlBox = false;
            Controls.Add(nRichTextLabel1);
            Controls.Add(buttonCancel);
            Controls.Add(progressProgramming);
            Controls.Add(deviceCheckAfterUpdateLabel);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FirmwareForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            SystemMenu = false;
            ((System.ComponentModel.ISupportInitialize)nRichTextLabel1).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private Nevron.UI.WinForm.Controls.NProgressBar progressProgramming;
        private Nevron.UI.WinForm.Controls.NButton buttonCancel;
        private Nevron.UI.WinForm.Controls.NRichTextLabel nRichTextLabel1;
        private System.Windows.Forms.Label deviceCheckAfterUpdateLabel;
    }
}
