namespace ProgramRelayFBD.PresentationLayer
{
    partial class DeviceSettingsView
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeviceSettingsView));
            this.treeInterfaces = new Nevron.UI.WinForm.Controls.NTreeViewEx();
            this.nSplitter1 = new Nevron.UI.WinForm.Controls.NSplitter();
            this.nSplitter2 = new Nevron.UI.WinForm.Controls.NSplitter();
            this.topPanel = new Nevron.UI.WinForm.Controls.NUIPanel();
            this.nuiPanel3 = new Nevron.UI.WinForm.Controls.NUIPanel();
            this.readButton = new Nevron.UI.WinForm.Controls.NButton();
            this.closeButton = new Nevron.UI.WinForm.Controls.NButton();
            this.mainPanel = new Nevron.UI.WinForm.Controls.NUIPanel();
            this.nuiPanel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // treeInterfaces
            // 
            resources.ApplyResources(this.treeInterfaces, "treeInterfaces");
            this.treeInterfaces.Name = "treeInterfaces";
            // 
            // nSplitter1
            // 
            resources.ApplyResources(this.nSplitter1, "nSplitter1");
            this.nSplitter1.Name = "nSplitter1";
            this.nSplitter1.TabStop = false;
            // 
            // nSplitter2
            // 
            resources.ApplyResources(this.nSplitter2, "nSplitter2");
            this.nSplitter2.Name = "nSplitter2";
            this.nSplitter2.TabStop = false;
            // 
            // topPanel
            // 
            resources.ApplyResources(this.topPanel, "topPanel");
            this.topPanel.FillInfo.Draw = false;
            this.topPanel.Name = "topPanel";
            // 
            // nuiPanel3
            // 
            this.nuiPanel3.Border.Style = Nevron.UI.BorderStyle3D.Flat;
            this.nuiPanel3.Controls.Add(this.readButton);
            this.nuiPanel3.Controls.Add(this.closeButton);
            resources.ApplyResources(this.nuiPanel3, "nuiPanel3");
            this.nuiPanel3.FillInfo.Draw = false;
            this.nuiPanel3.Name = "nuiPanel3";
            // 
            // readButton
            // 
            resources.ApplyResources(this.readButton, "readButton");
            this.readButton.Name = "readButton";
            this.readButton.UseVisualStyleBackColor = false;
            // 
            // closeButton
            // 
            resources.ApplyResources(this.closeButton, "closeButton");
            this.closeButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.closeButton.Name = "closeButton";
            this.closeButton.UseVisualStyleBackColor = false;
            // 
            // mainPanel
            // 
            this.mainPanel.AutoScroll = true;
            resources.ApplyResources(this.mainPanel, "mainPanel");
            this.mainPanel.FillInfo.Draw = false;
            this.mainPanel.Name = "mainPanel";
            // 
            // DeviceSettingsView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.mainPanel);
            this.Controls.Add(this.nuiPanel3);
            this.Controls.Add(this.nSplitter2);
            this.Controls.Add(this.topPanel);
            this.Controls.Add(this.nSplitter1);
            this.Controls.Add(this.treeInterfaces);
            this.Name = "DeviceSettingsView";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SystemMenu = false;
            this.Load += new System.EventHandler(this.DeviceSettingsView_Load);
            this.nuiPanel3.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private Nevron.UI.WinForm.Controls.NTreeViewEx treeInterfaces;
        private Nevron.UI.WinForm.Controls.NSplitter nSplitter1;
        private Nevron.UI.WinForm.Controls.NSplitter nSplitter2;
        private Nevron.UI.WinForm.Controls.NUIPanel topPanel;
        private Nevron.UI.WinForm.Controls.NUIPanel nuiPanel3;
        private Nevron.UI.WinForm.Controls.NButton closeButton;
        private Nevron.UI.WinForm.Controls.NUIPanel mainPanel;
        private Nevron.UI.WinForm.Controls.NButton readButton;
    }
}
