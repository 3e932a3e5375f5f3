namespace ProgramRelayFBD.Views
{
    partial class ServiceVariablesPage
    {
        /// <summary>
        /// Обязательная переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором компонентов

        /// <summary>
        /// Обязательный метод для поддержки конструктора - не изменяйте
        /// содержимое данного метода при помощи редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this.nSplitter1 = new Nevron.UI.WinForm.Controls.NSplitter();
            this.labelDescription = new Nevron.UI.WinForm.Controls.NRichTextLabel();
            this.nTreeList1 = new Nevron.UI.WinForm.Controls.NTreeList();
            ((System.ComponentModel.ISupportInitialize)(this.labelDescription)).BeginInit();
            this.SuspendLayout();
            // 
            // nSplitter1
            // 
            this.nSplitter1.Dock = System.Windows.Forms.DockStyle.Top;
            this.nSplitter1.Location = new System.Drawing.Point(0, 288);
            this.nSplitter1.MinimumSize = new System.Drawing.Size(34, 5);
            this.nSplitter1.Name = "nSplitter1";
            this.nSplitter1.Size = new System.Drawing.Size(695, 5);
            this.nSplitter1.TabIndex = 1;
            this.nSplitter1.TabStop = false;
            // 
            // labelDescription
            // 
            this.labelDescription.ClientPadding = new Nevron.UI.NPadding(5);
            this.labelDescription.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelDescription.FillInfo.Gradient2 = System.Drawing.Color.LightGoldenrodYellow;
            this.labelDescription.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.labelDescription.Item.ContentAlign = System.Drawing.ContentAlignment.TopLeft;
            this.labelDescription.Item.Image = global::ProgramRelayFBD.Properties.Resources._40;
            this.labelDescription.Item.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.labelDescription.Item.Style.FontInfo = new Nevron.UI.NThemeFontInfo("Tahoma", 8.25F, Nevron.GraphicsCore.FontStyleEx.Italic);
            this.labelDescription.Item.Style.FrameStyle = new Nevron.UI.NStandard3DFrameStyle(Nevron.UI.BorderStyle3D.Flat, System.Drawing.SystemColors.ControlLight, System.Drawing.SystemColors.ControlLightLight, System.Drawing.SystemColors.ControlDark, System.Drawing.SystemColors.ControlDarkDark);
            this.labelDescription.Location = new System.Drawing.Point(0, 293);
            this.labelDescription.Name = "labelDescription";
            this.labelDescription.ShadowInfo.Draw = false;
            this.labelDescription.Size = new System.Drawing.Size(695, 85);
            this.labelDescription.TabIndex = 1;
            // 
            // nTreeList1
            // 
            this.nTreeList1.Dock = System.Windows.Forms.DockStyle.Top;
            this.nTreeList1.Location = new System.Drawing.Point(0, 0);
            this.nTreeList1.Name = "nTreeList1";
            this.nTreeList1.ShowRowHeader = false;
            this.nTreeList1.Size = new System.Drawing.Size(695, 288);
            this.nTreeList1.TabIndex = 0;
            this.nTreeList1.Text = "nTreeList1";
            // 
            // ServiceVariablesPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelDescription);
            this.Controls.Add(this.nSplitter1);
            this.Controls.Add(this.nTreeList1);
            this.Name = "ServiceVariablesPage";
            this.Size = new System.Drawing.Size(695, 378);
            ((System.ComponentModel.ISupportInitialize)(this.labelDescription)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private Nevron.UI.WinForm.Controls.NSplitter nSplitter1;
        private Nevron.UI.WinForm.Controls.NRichTextLabel labelDescription;
        private Nevron.UI.WinForm.Controls.NTreeList nTreeList1;

    }
}
