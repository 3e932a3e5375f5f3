using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Nevron.UI;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.PresentationLayer.Presenters;
using ProgramRelayFBD.Properties;
using AxAcroPDFLib;

namespace ProgramRelayFBD
{
    public sealed partial class ComponentManagerForm
    {
        /// <summary>
        /// Метапанор для конфигурирования устройства
        /// </summary>
        [Bindable(true, BindingDirection.OneWay)]
        public Control SelectedPage
        {
            get { return metaDataPanel.Controls[metaDataPanel.Controls.Count - 1]; }

            set
            {
                if (value == null) return;
                var controlCollection = metaDataPanel.Controls;

                if (controlCollection.IndexOf(value) >= 0)
                {
                    return;
                }
                if (controlCollection.Count == 2)
                    controlCollection.RemoveAt(1);
                controlCollection.Add(value);
            }
        }

        /// <summary>
        /// Адрес pdf-файла с инструкцией
        /// </summary>
        [Bindable(true, BindingDirection.OneWay)]
        public string DescriptionFileName
        {
            get { return _pdfView.src; }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    _pdfView.Visible = true;
                    _pdfView.LoadFile(value);
                }
                else
                {
                    _pdfView.Visible = false;
                }
            }
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private readonly IContainer components;

        private TableLayoutPanel tableLayoutPanel1;
        private NButton closeNButton;
        private NSplitter nSplitter1;
        private TableLayoutPanel logPanel;
        private NTabControl managerNTabControl;
        private AxAcroPDF _pdfView;
        private Panel metaDataPanel;
        private AxAcroPDF axAcroPDF1;

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ComponentManagerForm));
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.closeNButton = new NButton();
            this.metaDataPanel = new Panel();
            this.axAcroPDF1 = new AxAcroPDF();
            this.nSplitter1 = new NSplitter();
            this.logPanel = new TableLayoutPanel();
            this.managerNTabControl = new NTabControl();
            this.tableLayoutPanel1.SuspendLayout();
            this.metaDataPanel.SuspendLayout();
            ((ISupportInitialize)(this.axAcroPDF1)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.closeNButton, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.metaDataPanel, 0, 1);
            this.tableLayoutPanel1.Dock = DockStyle.Right;
            this.tableLayoutPanel1.Location = new Point(405, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 21F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.Size = new Size(668, 729);
            this.tableLayoutPanel1.TabIndex = 26;
            // 
            // closeNButton
            // 
            this.closeNButton.DialogResult = DialogResult.Cancel;
            this.closeNButton.Dock = DockStyle.Right;
            this.closeNButton.Location = new Point(569, 699);
            this.closeNButton.Margin = new Padding(7);
            this.closeNButton.Name = "closeNButton";
            this.closeNButton.Palette.BaseScheme = (ColorScheme)29;
            this.closeNButton.Palette.BlendStyle = (BlendStyle)2;
            this.closeNButton.Palette.Window = Color.FromArgb(245, 245, 245);
            this.closeNButton.Size = new Size(92, 23);
            this.closeNButton.TabIndex = 0;
            this.closeNButton.Text = "Закрыть";
            this.closeNButton.UseVisualStyleBackColor = false;
            // 
            // metaDataPanel
            // 
            this.metaDataPanel.AutoScroll = true;
            this.metaDataPanel.AutoSize = true;
            this.metaDataPanel.BorderStyle = BorderStyle.FixedSingle;
            this.metaDataPanel.Controls.Add(this.axAcroPDF1);
            this.metaDataPanel.Dock = DockStyle.Fill;
            this.metaDataPanel.Location = new Point(3, 24);
            this.metaDataPanel.Name = "metaDataPanel";
            this.metaDataPanel.Size = new Size(662, 665);
            this.metaDataPanel.TabIndex = 1;
            // 
            // axAcroPDF1
            // 
            this.axAcroPDF1.Dock = DockStyle.Top;
            this.axAcroPDF1.Enabled = true;
            this.axAcroPDF1.Location = new Point(0, 0);
            this.axAcroPDF1.MinimumSize = new Size(0, 800);
            this.axAcroPDF1.Name = "axAcroPDF1";
            this.axAcroPDF1.OcxState = ((AxHost.State)(resources.GetObject("axAcroPDF1.OcxState")));
            this.axAcroPDF1.Size = new Size(643, 800);
            this.axAcroPDF1.TabIndex = 0;
            this.axAcroPDF1.Visible = false;
            // 
            // nSplitter1
            // 
            this.nSplitter1.Dock = DockStyle.Right;
            this.nSplitter1.Location = new Point(400, 0);
            this.nSplitter1.MinimumSize = new Size(5, 34);
            this.nSplitter1.Name = "nSplitter1";
            this.nSplitter1.Size = new Size(5, 729);
            this.nSplitter1.TabIndex = 27;
            this.nSplitter1.TabStop = false;
            // 
            // logPanel
            // 
            this.logPanel.AutoSize = true;
            this.logPanel.ColumnCount = 1;
            this.logPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.logPanel.Dock = DockStyle.Bottom;
            this.logPanel.Location = new Point(0, 729);
            this.logPanel.Name = "logPanel";
            this.logPanel.RowCount = 1;
            this.logPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            this.logPanel.Size = new Size(400, 0);
            this.logPanel.TabIndex = 29;
            // 
            // managerNTabControl
            // 
            this.managerNTabControl.Dock = DockStyle.Fill;
            this.managerNTabControl.Location = new Point(0, 0);
            this.managerNTabControl.Name = "managerNTabControl";
            this.managerNTabControl.Padding = new Padding(4, 24, 4, 4);
            this.managerNTabControl.Palette.BaseScheme = (ColorScheme)29;
            this.managerNTabControl.Palette.BlendStyle = (BlendStyle)2;
            this.managerNTabControl.Palette.Window = Color.FromArgb(245, 245, 245);
            this.managerNTabControl.Selectable = true;
            this.managerNTabControl.SelectedIndex = -1;
            this.managerNTabControl.Size = new Size(400, 729);
            this.managerNTabControl.TabIndex = 30;
            // 
            // ComponentManagerForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.FromArgb(230, 233, 240);
            this.ClientSize = new Size(1073, 729);
            this.Controls.Add(this.managerNTabControl);
            this.Controls.Add(this.logPanel);
            this.Controls.Add(this.nSplitter1);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "ComponentManagerForm";
            this.WindowState = FormWindowState.Maximized;
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.metaDataPanel.ResumeLayout(false);
            ((ISupportInitialize)(this.axAcroPDF1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
