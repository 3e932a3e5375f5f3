/*
 * Shows one component's metadata in labels, a picture box and two read-only grids, all fed through
 * a single BindingSource whose data source is the view model passed to ViewModel. The constructor
 * wires every binding and event handler once, after the designer controls exist. Grid heights
 * follow row additions and removals. The width of the image column is kept in _imageColWidth,
 * which InitializeTablePanelLayout seeds and UpdateImageColumnWidth adjusts whenever binding, the
 * image's size or its visibility changes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources;

namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Views.OnlineResources
{
    public class StComponentDetailsView : UserControl
    {
        /// <summary>
        /// The getter yields null until a view model has been set. The setter ignores null, so the
        /// last model stays on screen.
        /// </summary>
        [Bindable(true, BindingDirection.OneWay)]
        public StComponentMetaDataViewModel ViewModel
        {
            get { return _bindingSource.DataSource as StComponentMetaDataViewModel; }
            set
            {
                if (value == null)
                {
                    return;
                }
                _bindingSource.DataSource = value;
                // Passing false refreshes only the bound values, not the property schema, so every
                // control re-reads the new model.
                _bindingSource.ResetBindings(false);
            }
        }

        public StComponentDetailsView()
        {
            // The container must exist before the BindingSource is created below, so that
            // disposing it in Dispose also disposes the binding source.
            components = new Jalmenex.General.ContainerThatFirstClearBindings(this);
            InitializeComponent();
            // This must follow InitializeComponent, because the three column styles it changes are
            // added there.
            InitializeTablePanelLayout();
            _bindingSource = new BindingSource(components);
            // Property names are resolved by name on the view model. The picture box and both
            // grids share one Visible binding, so they appear or hide together.
            nameLabel.DataBindings.Add("Text", _bindingSource, "HeaderText", false, DataSourceUpdateMode.OnPropertyChanged);
            groupLabel.DataBindings.Add("Text", _bindingSource, "Group", false, DataSourceUpdateMode.OnPropertyChanged);
            authorLabel.DataBindings.Add("Text", _bindingSource, "Author", false, DataSourceUpdateMode.OnPropertyChanged);
            componentImagePictureBox.DataBindings.Add("Image", _bindingSource, "Image", false, DataSourceUpdateMode.OnPropertyChanged);
            componentImagePictureBox.DataBindings.Add("Visible", _bindingSource, "IsComponentOfRequiredVersion", false, DataSourceUpdateMode.OnPropertyChanged);
            creationDateLabel.DataBindings.Add("Text", _bindingSource, "CreationData", false, DataSourceUpdateMode.OnPropertyChanged);
            modificationDateLabel.DataBindings.Add("Text", _bindingSource, "ModificationData", false, DataSourceUpdateMode.OnPropertyChanged);
            passwordLabel.DataBindings.Add("Text", _bindingSource, "HasPassword", false, DataSourceUpdateMode.OnPropertyChanged);
            versionLabel.DataBindings.Add("Text", _bindingSource, "VersionInfo", false, DataSourceUpdateMode.OnPropertyChanged);
            inputsNDataGridView.DataBindings.Add("DataSource", _bindingSource, "Inputs", false, DataSourceUpdateMode.OnPropertyChanged);
            inputsNDataGridView.DataBindings.Add("Visible", _bindingSource, "IsComponentOfRequiredVersion", false, DataSourceUpdateMode.OnPropertyChanged);
            outputsNDataGridView.DataBindings.Add("DataSource", _bindingSource, "Outputs", false, DataSourceUpdateMode.OnPropertyChanged);
            outputsNDataGridView.DataBindings.Add("Visible", _bindingSource, "IsComponentOfRequiredVersion", false, DataSourceUpdateMode.OnPropertyChanged);

            // Each row change refits the grid height, so the grid never scrolls and the outer
            // layout grows instead.
            inputsNDataGridView.RowsAdded += (obj, arg) => AutoHeightGrid(inputsNDataGridView);
            inputsNDataGridView.RowsRemoved += (obj, arg) => AutoHeightGrid(inputsNDataGridView);
            // Clearing after binding leaves no row highlighted when a model is first shown.
            inputsNDataGridView.DataBindingComplete += (sender, args) => inputsNDataGridView.ClearSelection();
            outputsNDataGridView.RowsAdded += (obj, arg) => AutoHeightGrid(outputsNDataGridView);
            outputsNDataGridView.RowsRemoved += (obj, arg) => AutoHeightGrid(outputsNDataGridView);
            outputsNDataGridView.DataBindingComplete += (sender, args) => outputsNDataGridView.ClearSelection();

            // These lines map columns to item properties and replace the designer's placeholder
            // headers with resource strings. Name and type columns fit their contents, while the
            // description column keeps the grid's Fill mode and takes the rest.
            inputNameColumn.DataPropertyName = "Name";
            inputNameColumn.HeaderText = Properties.Resources.String63;
            inputNameColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            inputDataTypeColumn.DataPropertyName = "DisplayedType";
            inputDataTypeColumn.HeaderText = Properties.Resources.Type;
            inputDataTypeColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            inputDescriptionColumn.DataPropertyName = "Description";
            inputDescriptionColumn.HeaderText = Properties.Resources.String172;

            outputNameColumn.DataPropertyName = "Name";
            outputNameColumn.HeaderText = Properties.Resources.String64;
            outputNameColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            outputDataTypeColumn.DataPropertyName = "DisplayedType";
            outputDataTypeColumn.HeaderText = Properties.Resources.Type;
            outputDataTypeColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            outputDescriptionColumn.DataPropertyName = "Description";
            outputDescriptionColumn.HeaderText = Properties.Resources.String172;

            // The image column is resized when binding finishes, when the current item changes, or
            // when the picture box resizes or toggles visibility.
            _bindingSource.BindingComplete += (_, __) => UpdateImageColumnWidth();
            _bindingSource.CurrentChanged += (_, __) => UpdateImageColumnWidth();
            componentImagePictureBox.SizeChanged += (_, __) => UpdateImageColumnWidth();
            componentImagePictureBox.VisibleChanged += (_, __) => UpdateImageColumnWidth();

            SizeChanged += OnSizeChanged;
        }

        private void InitializeTablePanelLayout()
        {
            // The width starts at the picture box minimum (150 from the designer) and is at least
            // 1. Column 1 sizes to its labels, and column 2 takes all remaining width.
            _imageColWidth = Math.Max(componentImagePictureBox.MinimumSize.Width, 1);
            tableLayoutPanel1.ColumnStyles[0].SizeType = SizeType.Absolute;
            tableLayoutPanel1.ColumnStyles[0].Width = _imageColWidth;
            tableLayoutPanel1.ColumnStyles[1].SizeType = SizeType.AutoSize;
            tableLayoutPanel1.ColumnStyles[2].SizeType = SizeType.Percent;
            tableLayoutPanel1.ColumnStyles[2].Width = 100f;
        }

        private void OnSizeChanged(object sender, EventArgs e)
        {
            // A height of 0 means no height limit, so a long name wraps within the control instead
            // of widening the auto-sized label.
            nameLabel.MaximumSize = new Size(Width - 10, 0);
        }

        private static void AutoHeightGrid(DataGridView grid)
        {
            // A zero proposed size returns the height needed for all rows, and a fixed 28 is then
            // subtracted; for example, a preferred height of 200 gives 172.
            var newSize = grid.GetPreferredSize(new Size(0, 0));
            grid.Height = newSize.Height - 28;
        }

        private void UpdateImageColumnWidth()
        {
            // With an image, the width is the larger of the minimum width and the DPI-scaled image
            // width. A 120 px image at 144 DPI gives 180, but at 96 DPI gives 120, so the minimum
            // of 150 wins. Without an image the previous width is kept.
            int desired = (componentImagePictureBox.Image == null) ? _imageColWidth : Math.Max(componentImagePictureBox.MinimumSize.Width, GetScaledImageWidth(componentImagePictureBox.Image));
            _imageColWidth = Math.Max(desired, componentImagePictureBox.MinimumSize.Width);
            // ColumnStyle width is a float, so a tolerance is used; layout only runs on a real
            // change, once, between Suspend and Resume.
            if (Math.Abs(tableLayoutPanel1.ColumnStyles[0].Width - _imageColWidth) > 1e-08)
            {
                tableLayoutPanel1.SuspendLayout();
                tableLayoutPanel1.ColumnStyles[0].Width = _imageColWidth;
                tableLayoutPanel1.ResumeLayout(true);
            }
        }

        private int GetScaledImageWidth(Image img)
        {
            // A Graphics object is created per call and disposed to read the control's DPI.
            using (Graphics g = CreateGraphics())
            {
                float scale = g.DpiX / 96f;
                // Rounding up keeps fractional pixels: 101 px at 1.25 scale gives 126.25, which
                // becomes 127.
                return (int)Math.Ceiling(img.Width * scale);
            }
        }

        /// <summary>
        /// This holds the current image column width and never drops below the picture box minimum
        /// width.
        /// </summary>
        int _imageColWidth;
        private IContainer components;
        private readonly BindingSource _bindingSource;

        /// <summary>
        /// Disposing components also disposes the BindingSource it owns.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The grid is 3 columns by 9 rows: the name sits in row 0 spanning all columns, the image
        /// in column 0 spanning rows 1 to 5, the metadata labels in columns 1 and 2, and the inputs
        /// and outputs grids in rows 6 and 7 spanning all columns.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.outputsNDataGridView = new Nevron.UI.WinForm.Controls.NDataGridView();
            this.outputNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.outputDataTypeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.outputDescriptionColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.passwordLabel = new System.Windows.Forms.Label();
            this.modificationDateLabel = new System.Windows.Forms.Label();
            this.groupLabel = new System.Windows.Forms.Label();
            this.creationDateLabel = new System.Windows.Forms.Label();
            this.authorLabel = new System.Windows.Forms.Label();
            this.inputsNDataGridView = new Nevron.UI.WinForm.Controls.NDataGridView();
            this.inputNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.inputDataTypeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.inputDescriptionColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.componentImagePictureBox = new System.Windows.Forms.PictureBox();
            this.nameLabel = new System.Windows.Forms.Label();
            this.versionLabel = new System.Windows.Forms.Label();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.outputsNDataGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.inputsNDataGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.componentImagePictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.outputsNDataGridView, 0, 7);
            this.tableLayoutPanel1.Controls.Add(this.passwordLabel, 1, 4);
            this.tableLayoutPanel1.Controls.Add(this.modificationDateLabel, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.groupLabel, 2, 3);
            this.tableLayoutPanel1.Controls.Add(this.creationDateLabel, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.authorLabel, 2, 2);
            this.tableLayoutPanel1.Controls.Add(this.inputsNDataGridView, 0, 6);
            this.tableLayoutPanel1.Controls.Add(this.componentImagePictureBox, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.nameLabel, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.versionLabel, 1, 5);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(4);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 9;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 49F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 17F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(563, 645);
            this.tableLayoutPanel1.TabIndex = 1;
            // 
            // outputsNDataGridView
            // 
            this.outputsNDataGridView.AllowUserToAddRows = false;
            this.outputsNDataGridView.AllowUserToDeleteRows = false;
            this.outputsNDataGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.outputsNDataGridView.BackgroundColor = System.Drawing.Color.FromArgb(((int)(((byte)(225)))), ((int)(((byte)(225)))), ((int)(((byte)(225)))));
            this.outputsNDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.outputsNDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.outputNameColumn,
            this.outputDataTypeColumn,
            this.outputDescriptionColumn});
            this.tableLayoutPanel1.SetColumnSpan(this.outputsNDataGridView, 3);
            this.outputsNDataGridView.Dock = System.Windows.Forms.DockStyle.Top;
            this.outputsNDataGridView.GridColor = System.Drawing.Color.FromArgb(((int)(((byte)(180)))), ((int)(((byte)(180)))), ((int)(((byte)(180)))));
            this.outputsNDataGridView.Location = new System.Drawing.Point(11, 447);
            this.outputsNDataGridView.Margin = new System.Windows.Forms.Padding(11, 28, 11, 4);
            this.outputsNDataGridView.MultiSelect = false;
            this.outputsNDataGridView.Name = "outputsNDataGridView";
            this.outputsNDataGridView.ReadOnly = true;
            this.outputsNDataGridView.RowHeadersVisible = false;
            this.outputsNDataGridView.RowHeadersWidth = 51;
            this.outputsNDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.outputsNDataGridView.Size = new System.Drawing.Size(541, 154);
            this.outputsNDataGridView.TabIndex = 11;
            // 
            // outputNameColumn
            // 
            this.outputNameColumn.HeaderText = "NameColumn";
            this.outputNameColumn.MinimumWidth = 6;
            this.outputNameColumn.Name = "outputNameColumn";
            this.outputNameColumn.ReadOnly = true;
            // 
            // outputDataTypeColumn
            // 
            this.outputDataTypeColumn.HeaderText = "DataTypeColum";
            this.outputDataTypeColumn.MinimumWidth = 6;
            this.outputDataTypeColumn.Name = "outputDataTypeColumn";
            this.outputDataTypeColumn.ReadOnly = true;
            // 
            // outputDescriptionColumn
            // 
            this.outputDescriptionColumn.HeaderText = "CommentaryColumn";
            this.outputDescriptionColumn.MinimumWidth = 6;
            this.outputDescriptionColumn.Name = "outputDescriptionColumn";
            this.outputDescriptionColumn.ReadOnly = true;
            // 
            // passwordLabel
            // 
            this.passwordLabel.AutoSize = true;
            this.passwordLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.passwordLabel.Location = new System.Drawing.Point(192, 155);
            this.passwordLabel.Margin = new System.Windows.Forms.Padding(11, 2, 11, 2);
            this.passwordLabel.Name = "passwordLabel";
            this.passwordLabel.Size = new System.Drawing.Size(95, 24);
            this.passwordLabel.TabIndex = 10;
            this.passwordLabel.Text = "Доступ";
            this.passwordLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // versionLabel
            // 
            this.versionLabel.AutoSize = true;
            this.tableLayoutPanel1.SetColumnSpan(this.versionLabel, 2);
            this.versionLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.versionLabel.Location = new System.Drawing.Point(192, 183);
            this.versionLabel.Margin = new System.Windows.Forms.Padding(11, 6, 11, 2);
            this.versionLabel.Name = "versionLabel";
            this.versionLabel.Size = new System.Drawing.Size(95, 24);
            this.versionLabel.TabIndex = 12;
            this.versionLabel.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            // 
            // modificationDateLabel
            // 
            this.modificationDateLabel.AutoSize = true;
            this.modificationDateLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.modificationDateLabel.Location = new System.Drawing.Point(192, 127);
            this.modificationDateLabel.Margin = new System.Windows.Forms.Padding(11, 2, 11, 2);
            this.modificationDateLabel.Name = "modificationDateLabel";
            this.modificationDateLabel.Size = new System.Drawing.Size(95, 24);
            this.modificationDateLabel.TabIndex = 5;
            this.modificationDateLabel.Text = "Дата изменения";
            this.modificationDateLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // groupLabel
            // 
            this.groupLabel.AutoSize = true;
            this.groupLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupLabel.Location = new System.Drawing.Point(309, 127);
            this.groupLabel.Margin = new System.Windows.Forms.Padding(11, 2, 11, 2);
            this.groupLabel.Name = "groupLabel";
            this.groupLabel.Size = new System.Drawing.Size(243, 24);
            this.groupLabel.TabIndex = 4;
            this.groupLabel.Text = "Группа";
            this.groupLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // creationDateLabel
            // 
            this.creationDateLabel.AutoSize = true;
            this.creationDateLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.creationDateLabel.Location = new System.Drawing.Point(192, 99);
            this.creationDateLabel.Margin = new System.Windows.Forms.Padding(11, 2, 11, 2);
            this.creationDateLabel.Name = "creationDateLabel";
            this.creationDateLabel.Size = new System.Drawing.Size(95, 24);
            this.creationDateLabel.TabIndex = 3;
            this.creationDateLabel.Text = "Дата создания";
            this.creationDateLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // authorLabel
            // 
            this.authorLabel.AutoSize = true;
            this.authorLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.authorLabel.Location = new System.Drawing.Point(309, 99);
            this.authorLabel.Margin = new System.Windows.Forms.Padding(11, 2, 11, 2);
            this.authorLabel.Name = "authorLabel";
            this.authorLabel.Size = new System.Drawing.Size(243, 24);
            this.authorLabel.TabIndex = 2;
            this.authorLabel.Text = "Автор";
            this.authorLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // inputsNDataGridView
            // 
            this.inputsNDataGridView.AllowUserToAddRows = false;
            this.inputsNDataGridView.AllowUserToDeleteRows = false;
            this.inputsNDataGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.inputsNDataGridView.BackgroundColor = System.Drawing.Color.FromArgb(((int)(((byte)(225)))), ((int)(((byte)(225)))), ((int)(((byte)(225)))));
            this.inputsNDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.inputsNDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.inputNameColumn,
            this.inputDataTypeColumn,
            this.inputDescriptionColumn});
            this.tableLayoutPanel1.SetColumnSpan(this.inputsNDataGridView, 3);
            this.inputsNDataGridView.Dock = System.Windows.Forms.DockStyle.Top;
            this.inputsNDataGridView.GridColor = System.Drawing.Color.FromArgb(((int)(((byte)(180)))), ((int)(((byte)(180)))), ((int)(((byte)(180)))));
            this.inputsNDataGridView.Location = new System.Drawing.Point(11, 261);
            this.inputsNDataGridView.Margin = new System.Windows.Forms.Padding(11, 28, 11, 4);
            this.inputsNDataGridView.MultiSelect = false;
            this.inputsNDataGridView.Name = "inputsNDataGridView";
            this.inputsNDataGridView.ReadOnly = true;
            this.inputsNDataGridView.RowHeadersVisible = false;
            this.inputsNDataGridView.RowHeadersWidth = 51;
            this.inputsNDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.inputsNDataGridView.Size = new System.Drawing.Size(541, 154);
            this.inputsNDataGridView.TabIndex = 6;
            // 
            // inputNameColumn
            // 
            this.inputNameColumn.HeaderText = "NameColumn";
            this.inputNameColumn.MinimumWidth = 6;
            this.inputNameColumn.Name = "inputNameColumn";
            this.inputNameColumn.ReadOnly = true;
            // 
            // inputDataTypeColumn
            // 
            this.inputDataTypeColumn.HeaderText = "DataTypeColum";
            this.inputDataTypeColumn.MinimumWidth = 6;
            this.inputDataTypeColumn.Name = "inputDataTypeColumn";
            this.inputDataTypeColumn.ReadOnly = true;
            // 
            // inputDescriptionColumn
            // 
            this.inputDescriptionColumn.HeaderText = "CommentaryColumn";
            this.inputDescriptionColumn.MinimumWidth = 6;
            this.inputDescriptionColumn.Name = "inputDescriptionColumn";
            this.inputDescriptionColumn.ReadOnly = true;
            // 
            // componentImagePictureBox
            // 
            this.componentImagePictureBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.componentImagePictureBox.Location = new System.Drawing.Point(11, 54);
            this.componentImagePictureBox.Margin = new System.Windows.Forms.Padding(11, 6, 6, 6);
            this.componentImagePictureBox.MinimumSize = new System.Drawing.Size(150, 148);
            this.componentImagePictureBox.Name = "componentImagePictureBox";
            this.tableLayoutPanel1.SetRowSpan(this.componentImagePictureBox, 5);
            this.componentImagePictureBox.Size = new System.Drawing.Size(164, 173);
            this.componentImagePictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.componentImagePictureBox.TabIndex = 7;
            this.componentImagePictureBox.TabStop = false;
            // 
            // nameLabel
            // 
            this.nameLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.nameLabel.AutoSize = true;
            this.tableLayoutPanel1.SetColumnSpan(this.nameLabel, 3);
            this.nameLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.nameLabel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.nameLabel.Location = new System.Drawing.Point(6, 11);
            this.nameLabel.Margin = new System.Windows.Forms.Padding(6, 11, 6, 11);
            this.nameLabel.Name = "nameLabel";
            this.nameLabel.Size = new System.Drawing.Size(551, 26);
            this.nameLabel.TabIndex = 8;
            this.nameLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // StComponentDetailsView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "StComponentDetailsView";
            this.Size = new System.Drawing.Size(563, 645);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.outputsNDataGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.inputsNDataGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.componentImagePictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// These controls are created in InitializeComponent, and their positions in the table are
        /// set there.
        /// </summary>
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label modificationDateLabel;
        private System.Windows.Forms.Label creationDateLabel;
        private Nevron.UI.WinForm.Controls.NDataGridView outputsNDataGridView;
        private System.Windows.Forms.DataGridViewTextBoxColumn outputNameColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn outputDataTypeColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn outputDescriptionColumn;
        private System.Windows.Forms.Label passwordLabel;
        private System.Windows.Forms.Label groupLabel;
        private System.Windows.Forms.Label authorLabel;
        private Nevron.UI.WinForm.Controls.NDataGridView inputsNDataGridView;
        private System.Windows.Forms.DataGridViewTextBoxColumn inputNameColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn inputDataTypeColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn inputDescriptionColumn;
        private System.Windows.Forms.PictureBox componentImagePictureBox;
        private System.Windows.Forms.Label nameLabel;
        private System.Windows.Forms.Label versionLabel;
    }
}
