/*
 * WinForms control hosting one grid bound to the presenter's item list. The grid shows only the
 * presenter's columns, and a new-row behaviour appends items through the presenter when the Value
 * cell of the empty row is filled. GetData returns the bound items of the non-empty rows. The
 * parameterless constructor only builds the designer layout, while the presenter constructor wires
 * all behaviour.
 */
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.Behaviors;
using Jalmenex.General;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable
{
    using System.Linq;

    public class ListStringEditorView : UserControl
    {
        readonly ProgramRelayFBD.Behaviors.AddNewRowBehavior _addNewRowBehavior;
        private IContainer components;
        Nevron.UI.WinForm.Controls.NDataGridView nDataGridView;

        public ListStringEditorView()
        {
            InitializeComponent();
        }

        internal ListStringEditorView(ListStringEditorPresenter presenter)
            : this()
        {
            // The container owns the binding source created below and is disposed with the
            // control.
            components = new ContainerThatFirstClearBindings(this);

            // Without this the grid would also generate columns from the item's properties next to
            // the presenter's ones.
            nDataGridView.AutoGenerateColumns = false;
            foreach (var column in presenter.GetColumns().Cast<DataGridViewColumn>())
            {
                nDataGridView.Columns.Add(column);
            }

            // Only cells of the Value column decide whether the trailing empty row becomes a real
            // item, and an empty cell counts as null.
            _addNewRowBehavior = new AddNewRowBehavior(
                    this,
                    nDataGridView,
                    cell =>
                    {
                        return presenter.IsPropertyValue(cell.OwningColumn.DataPropertyName);
                    },
                    presenter.AddNewItem)
                {
                    NullCellValue = null
                };
            _addNewRowBehavior.Optimize();

            nDataGridView.DataSource = new System.Windows.Forms.BindingSource(components)
            {
                DataSource = presenter.SourceList
            };

            // Refuses deletion while just one row holds a value.
            nDataGridView.UserDeletingRow += (_, args) =>
            {
                if (presenter.IsLastRow())
                {
                    args.Cancel = true;
                }
            };
        }

        /// <summary>
        /// Read by the editor after the drop-down closes, so rows left blank are dropped from the
        /// result.
        /// </summary>
        internal IEnumerable GetData() => _addNewRowBehavior.GetNotEmptyRows(nDataGridView.Rows.Cast<DataGridViewRow>())
            .Select(item => item.DataBoundItem);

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
            var dataGridViewCellStyle1 = new DataGridViewCellStyle();
            var dataGridViewCellStyle2 = new DataGridViewCellStyle();
            nDataGridView = new Nevron.UI.WinForm.Controls.NDataGridView();
            ((ISupportInitialize)nDataGridView).BeginInit();
            SuspendLayout();
            // 
            // nDataGridView
            // 
            nDataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            nDataGridView.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
            nDataGridView.BackgroundColor = Color.FromArgb(225, 225, 225);
            nDataGridView.BorderStyle = BorderStyle.None;
            nDataGridView.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
            nDataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = SystemColors.Window;
            dataGridViewCellStyle1.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 204);
            dataGridViewCellStyle1.ForeColor = SystemColors.ControlText;
            dataGridViewCellStyle1.SelectionBackColor = SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = DataGridViewTriState.True;
            nDataGridView.DefaultCellStyle = dataGridViewCellStyle1;
            nDataGridView.Dock = DockStyle.Fill;
            nDataGridView.GridColor = Color.FromArgb(180, 180, 180);
            nDataGridView.Location = new Point(0, 0);
            nDataGridView.Margin = new Padding(2);
            nDataGridView.Name = "nDataGridView";
            nDataGridView.RowHeadersVisible = false;
            nDataGridView.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.AutoSizeToDisplayedHeaders;
            dataGridViewCellStyle2.WrapMode = DataGridViewTriState.True;
            nDataGridView.RowsDefaultCellStyle = dataGridViewCellStyle2;
            nDataGridView.RowTemplate.DefaultCellStyle.WrapMode = DataGridViewTriState.True;
            nDataGridView.RowTemplate.Height = 24;
            nDataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            nDataGridView.Size = new Size(334, 168);
            nDataGridView.TabIndex = 0;
            // 
            // ListStringEditorView
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(nDataGridView);
            Margin = new Padding(2);
            Name = "ListStringEditorView";
            Size = new Size(334, 168);
            ((ISupportInitialize)nDataGridView).EndInit();
            ResumeLayout(false);
        }
    }
}
