namespace ProgramRelayFBD
{
    public sealed partial class ManagerVariablesForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Nevron.UI.WinForm.Controls.NButton okButton;
        private System.Windows.Forms.Panel panel2;
        private Nevron.UI.WinForm.Controls.NTabStrip tabStrip;
        private System.Windows.Forms.Panel pageContainer;
        private Jalmenex.ExternalInterfaces.WatermarkTextBox filterTextBox;
        private Nevron.UI.WinForm.Controls.NButton clearFilterButton;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.ToolTip clearButtonToolTip;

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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.okButton = new Nevron.UI.WinForm.Controls.NButton();
            this.panel2 = new System.Windows.Forms.Panel();
            this.tabStrip = new Nevron.UI.WinForm.Controls.NTabStrip();
            this.pageContainer = new System.Windows.Forms.Panel();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.clearFilterButton = new Nevron.UI.WinForm.Controls.NButton();
            this.filterTextBox = new Jalmenex.ExternalInterfaces.WatermarkTextBox();
            this.clearButtonToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.panel2.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.Location = new System.Drawing.Point(691, 10);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 3;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = false;
            this.okButton.Click += new System.EventHandler(this.OnOkClick);
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.Transparent;
            this.panel2.Controls.Add(this.okButton);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel2.Location = new System.Drawing.Point(0, 374);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(774, 42);
            this.panel2.TabIndex = 3;
            // 
            // tabStrip
            // 
            this.tabStrip.Dock = System.Windows.Forms.DockStyle.Right;
            this.tabStrip.Location = new System.Drawing.Point(754, 0);
            this.tabStrip.Name = "tabStrip";
            this.tabStrip.Selectable = true;
            this.tabStrip.SelectedIndex = -1;
            this.tabStrip.Size = new System.Drawing.Size(20, 374);
            this.tabStrip.TabAlign = Nevron.UI.WinForm.Controls.TabAlign.Right;
            this.tabStrip.TabIndex = 2;
            this.tabStrip.Text = "tabStrip";
            this.tabStrip.Transparent = true;
            // 
            // pageContainer
            // 
            this.pageContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pageContainer.Location = new System.Drawing.Point(0, 34);
            this.pageContainer.Name = "pageContainer";
            this.pageContainer.Padding = new System.Windows.Forms.Padding(2, 2, 2, 0);
            this.pageContainer.Size = new System.Drawing.Size(754, 340);
            this.pageContainer.TabIndex = 1;
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.AutoSize = true;
            this.flowLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flowLayoutPanel1.Controls.Add(this.clearFilterButton);
            this.flowLayoutPanel1.Controls.Add(this.filterTextBox);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.flowLayoutPanel1.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Padding = new System.Windows.Forms.Padding(3);
            this.flowLayoutPanel1.Size = new System.Drawing.Size(754, 34);
            this.flowLayoutPanel1.TabIndex = 3;
            this.flowLayoutPanel1.WrapContents = false;
            // 
            // clearFilterButton
            // 
            this.clearFilterButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.clearFilterButton.Dock = System.Windows.Forms.DockStyle.Right;
            this.clearFilterButton.Enabled = false;
            this.clearFilterButton.Image = global::ProgramRelayFBD.Properties.Resources.Clean_16;
            this.clearFilterButton.Location = new System.Drawing.Point(723, 6);
            this.clearFilterButton.Name = "clearFilterButton";
            this.clearFilterButton.Size = new System.Drawing.Size(22, 22);
            this.clearFilterButton.TabIndex = 2;
            this.clearButtonToolTip.SetToolTip(this.clearFilterButton, global::ProgramRelayFBD.Properties.Resources.ClearFilterVariablesButtonTooltip);
            this.clearFilterButton.UseVisualStyleBackColor = false;
            this.clearFilterButton.Click += new System.EventHandler(this.OnClearFilterButtonClick);
            // 
            // filterTextBox
            // 
            this.filterTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel1.SetFlowBreak(this.filterTextBox, true);
            this.filterTextBox.Location = new System.Drawing.Point(417, 8);
            this.filterTextBox.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.filterTextBox.MaximumSize = new System.Drawing.Size(300, 4);
            this.filterTextBox.MinimumSize = new System.Drawing.Size(50, 18);
            this.filterTextBox.Name = "filterTextBox";
            this.filterTextBox.Size = new System.Drawing.Size(300, 18);
            this.filterTextBox.TabIndex = 1;
            this.filterTextBox.Watermark = global::ProgramRelayFBD.Properties.Resources.Search;
            // 
            // ManagerVariablesForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(774, 416);
            this.CloseButton = false;
            this.Controls.Add(this.pageContainer);
            this.Controls.Add(this.flowLayoutPanel1);
            this.Controls.Add(this.tabStrip);
            this.Controls.Add(this.panel2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ManagerVariablesForm";
            this.ShowCaptionImage = false;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Менеджер переменных";
            this.panel2.ResumeLayout(false);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
