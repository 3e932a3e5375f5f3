/*
 * A DataGridView editing control that shows a variable descriptor's name in a label, with a "..."
 * button to choose another from a table. The button asks the grid's first VariableDescriptorColumn
 * for a selection, stores it, and marks the current cell dirty so the grid can commit it. The
 * value passes to and from the grid as the descriptor object itself through
 * EditingControlFormattedValue. Null or non-descriptor values are replaced by
 * EmptyVariableInfo.Instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.Views
{
    public class NameVariableEditingControl : Panel, IDataGridViewEditingControl
    {
        /// <summary>
        /// Row index, grid and changed flag are set and read by the grid through the interface
        /// properties below.
        /// </summary>
        int _rowIndex;
        DataGridView _dataGridView;
        bool _editingControlValueChanged;
        Label _label;
        IVariableDescriptor _variableDescriptor;
        IContainer components;

        public NameVariableEditingControl()
        {
            // Starting from the empty descriptor means the formatted value is never null.
            _variableDescriptor = EmptyVariableInfo.Instance;
            InitializeComponent();
            // The button, docked right, is added first and the label fills the remaining width.
            Controls.AddRange(CreateChildControls().ToArray());
        }

        IEnumerable<Control> CreateChildControls()
        {
            var button = new NButton
            {
                Text = "...",
                Width = 18,
                Height = 16,
                Margin = Padding.Empty,
                ButtonProperties = { ShowFocusRect = false },
                Dock = DockStyle.Right,
            };
            button.Click += OnButtonClick;
            yield return button;

            // The label is kept in a field so SetVariableDescriptor can update its text.
            yield return (_label = new Label
            {
                AutoSize = false,
                Dock = DockStyle.Fill
            });
        }

        void OnButtonClick(object sender, EventArgs eventArgs)
        {
            IVariableDescriptor descriptor;
            // Uses the first VariableDescriptorColumn of the grid, and First throws if there is
            // none. A cancelled selection leaves the value and the dirty flag unchanged.
            if (!_dataGridView.Columns.OfType<VariableDescriptorColumn>().First().SelectVariableFromTable(out descriptor))
            {
                return;
            }

            SetVariableDescriptor(descriptor);

            _editingControlValueChanged = true;
            // Tells the grid the cell changed so it reads EditingControlFormattedValue when
            // committing.
            EditingControlDataGridView.NotifyCurrentCellDirty(true);
        }

        internal void SetVariableDescriptor(IVariableDescriptor variableDescriptor)
        {
            // The same instance is skipped, so the label is not rewritten.
            if (ReferenceEquals(_variableDescriptor, variableDescriptor))
            {
                return;
            }

            _variableDescriptor = variableDescriptor;
            _label.Text = _variableDescriptor.NameVariable;
        }

        #region IDataGridViewEditingControl Members

        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
            Font = dataGridViewCellStyle.Font;
            ForeColor = dataGridViewCellStyle.ForeColor;
            BackColor = dataGridViewCellStyle.BackColor;
        }

        public bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
        {
            // Keys the grid wants are left to the grid; all other keys go to this control.
            return !dataGridViewWantsInputKey;
        }

        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            return EditingControlFormattedValue;
        }

        public void PrepareEditingControlForEdit(bool selectAll)
        {
        }

        public DataGridView EditingControlDataGridView
        {
            get
            {
                return _dataGridView;
            }
            set
            {
                _dataGridView = value;
            }
        }

        public object EditingControlFormattedValue
        {
            get
            {
                return _variableDescriptor;
            }
            // The setter only stores the descriptor and does not update the label text; only
            // SetVariableDescriptor changes the label.
            set
            {
                var variableDescriptor = value as IVariableDescriptor;
                _variableDescriptor = variableDescriptor ?? EmptyVariableInfo.Instance;
            }
        }

        public int EditingControlRowIndex
        {
            get
            {
                return _rowIndex;
            }
            set
            {
                _rowIndex = value;
            }
        }

        public bool EditingControlValueChanged
        {
            get
            {
                return _editingControlValueChanged;
            }
            set
            {
                _editingControlValueChanged = value;
            }
        }

        public Cursor EditingPanelCursor
        {
            get
            {
                return Cursor;
            }
        }

        public bool RepositionEditingControlOnValueChange
        {
            get
            {
                // The grid does not move or resize the control when its value changes.
                return false;
            }
        }

        #endregion
        #region Component Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        void InitializeComponent()
        {
            SuspendLayout();
            Dock = DockStyle.Fill;
            Margin = new Padding(0);
            Padding = new Padding(2);
            Size = new System.Drawing.Size(747, 846);
            ResumeLayout(false);
        }

        #endregion
    }
}
