/*
 * Grid page for a device's network variables. The presenter supplies decorators that wrap the
 * variables, these are bound through a BindingSource, and the columns show name, type, register,
 * bit, retain flag, use and comment. Edits come back through decorator events, which mark the
 * document modified and revalidate names and Modbus addresses, and the same validation decides
 * whether the page may close. Add, duplicate, delete, save and import are commands built by a
 * factory, the page mode limits which of them are enabled, and events tell the host about
 * selection, Enter, right-clicks and reloads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ExternalInterfaces.Validators;
using Jalmenex.General;
using Jalmenex.MessageBox;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ProjectSession;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable;
using ProgramRelayFBD.Managers;
using Resources = ProgramRelayFBD.Properties.Resources;

namespace ProgramRelayFBD.Views
{
    /// <summary>
    /// Вкладка таблицы сетевых переменных прибора: переменные, которые прибор отдает по сети по
    /// адресам регистров.
    /// </summary>
    public sealed class VariablesNetworkPage : UserControl, IVariablesTablePage, IFilterableView, IVariablesCommandsPage, IDeviceVariablesTable
    {
        private readonly VariablesNetworkPresenter _presenter;
        private readonly NetworkDataGridBaseBehavior _dataGridBehavior;
        private readonly IVariableReferenceService _variableReferenceService;
        private readonly VariablePageMode _mode;
        private readonly BaseValidator<IRs485VariableInfo> _validator;
        private readonly SourceList<NetworkVariableDecorator> _source;
        private readonly BindingSource _bindingSource;
        private readonly NDataGridViewDragDrop dataGrid;
        private readonly Font _variableFont;
        private readonly NCommand _addVariableCommand;
        private readonly NCommand _duplicateVariableCommand;
        private readonly NCommand _deleteVariableCommand;
        private readonly NCommand _saveToFileCommand;
        private readonly NCommand _loadFromFileCommand;
        private readonly IContainer components;
        /// <summary>
        /// Never null, because SetFilter turns null into empty. Besides filtering rows, a non-empty
        /// filter becomes the base name of a new variable.
        /// </summary>
        private string _filter = string.Empty;

        public event EventHandler EnterPressed;
        public event EventHandler VariablesTableReinitialized;
        public event EventHandler SelectedVariableChanged;
        public event EventHandler<ActionEventArgs<IVariableDescriptor>> ContextMenuShow;
        public event EventHandler OnDeviceChanged;

        internal VariablesNetworkPage(VariablesNetworkPresenter presenter, NetworkDataGridBaseBehavior dataGridBehavior,
            IVariableReferenceService variableReferenceService, IProjectSettingsModelRepository projectSettingsModelRepo,
            VariablePageMode mode = VariablePageMode.Default)
        {
            _presenter = presenter ?? throw new ArgumentNullException(nameof(presenter));
            _dataGridBehavior = dataGridBehavior ?? throw new ArgumentNullException(nameof(dataGridBehavior));
            _variableReferenceService = variableReferenceService;
            _mode = mode;
            // The register is checked against the Modbus map of the device, then the bit.
            _validator = new NetworkVariableAddressValidator(
                new NetworkVariableBitValidator(
                    new ModbusRegisterRangeValidator(_dataGridBehavior.StorageDescriptions.GetModbusRegisterRanges())));
            components = new ContainerThatFirstClearBindings(this);
            // Font of the name column, built from ElementBlock.FontName at the page's font size;
            // it is released in the Disposed handler.
            _variableFont = new Font(ElementBlock.FontName, Font.Size, FontStyle.Regular);

            // Users cannot add or delete rows directly, so rows change only through the commands
            // and reloads. Single full-row selection makes the binding's Current the one selected
            // variable. A dragged row carries its variable's UniqueId, or null for a row without a
            // decorator.
            dataGrid = new NDataGridViewDragDrop
            {
                Dock = DockStyle.Fill,
                AutoGenerateColumns = false,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                MultiSelect = false,
                RowHeadersVisible = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                EditMode = DataGridViewEditMode.EditOnKeystrokeOrF2,
                GetDragDropDataFunc = row => (row.DataBoundItem as VariableInfoBaseDecorator)?.InfoVariable?.UniqueId
            };
            var typeColumn = _presenter.GetTypeVariableColumn();
            typeColumn.Name = "TypeVariable";
            var retainColumn = _presenter.GetIsRetainVariableColumn();
            retainColumn.Name = "IsRetain";
            dataGrid.Columns.AddRange(
                _presenter.GetNameVariableColumn(_variableFont),
                typeColumn,
                new DataGridViewTextBoxColumn { Name = "AddressRegisterString", HeaderText = Resources.String567, DataPropertyName = "AddressRegisterString" },
                new DataGridViewTextBoxColumn { Name = "AddressBitString", HeaderText = Resources.String568, DataPropertyName = "AddressBitString" },
                retainColumn,
                new DataGridViewTextBoxColumn { Name = "IsUsedAsString", HeaderText = Resources.VariableTable_IsUsed, DataPropertyName = "IsUsedAsString", ReadOnly = true },
                new DataGridViewTextBoxColumn { Name = "Comment", HeaderText = Resources.String46, DataPropertyName = "Comment" });
            Controls.Add(dataGrid);

            // Each decorator gets its handlers before binding, so the first edit already marks the
            // document and triggers validation.
            _source = _presenter.GetSourceDecorators(_variableReferenceService, this);
            foreach (var decorator in _source)
            {
                AttachToEvents(decorator);
            }
            _dataGridBehavior.Filter(_source);
            _bindingSource = new BindingSource(components) { DataSource = _source };
            // Each change of the current row notifies the host and raises the domain event for the
            // network variables panel.
            _bindingSource.CurrentChanged += (_, _) =>
            {
                SelectedVariableChanged?.Invoke(this, EventArgs.Empty);
                RaiseSelectedVariable();
            };
            dataGrid.DataSource = _bindingSource;
            _presenter.InitiliazeDataGrid<NetworkVariableDecorator>(dataGrid);

            _addVariableCommand = ManagerVariablesCommandFactory.GetAddCommand(CreateNewVariable, dataGrid);
            _duplicateVariableCommand = ManagerVariablesCommandFactory.GetDuplicateCommand(DuplicateVariable);
            _deleteVariableCommand = ManagerVariablesCommandFactory.GetDeleteCommand(_presenter.Document, this, _presenter.VariablesController, _variableReferenceService);
            _saveToFileCommand = ManagerVariablesCommandFactory.GetSaveToFileCommand(_presenter.SaveVariablesToFile, Resources.SaveNetworkVariablesToCsv);
            _loadFromFileCommand = ManagerVariablesCommandFactory.GetLoadFromFileCommand(_presenter.OpenCsvFileAndLoadVariables,
                ReloadVariables, Resources.VariableTable_ImportNetworkVariablesFromCsv);

            // The behavior decides for each cell whether editing may start; a false answer cancels
            // the edit.
            dataGrid.CellBeginEdit += (_, e) => e.Cancel = !_dataGridBehavior.OnCellBeginEdit(dataGrid.Rows[e.RowIndex].Cells[e.ColumnIndex]);
            dataGrid.CellPainting += OnCellPainting;
            // Handling DataError stops the grid from showing its own error dialog; the user sees
            // the innermost exception's message instead.
            dataGrid.DataError += (_, e) => ShowErrorMessage(e.Exception.GetBaseException().Message);
            dataGrid.MouseUp += OnDataGridMouseUp;
            // Removing rows can clear a duplicate name or address, so the table is checked again.
            dataGrid.RowsRemoved += (_, _) => ValidateVariableTable();
            _presenter.ErrorOccurred += ShowErrorMessage;
            Load += (_, _) =>
            {
                _presenter.SetColumnsWidth(dataGrid);
                // Validation runs on Load and again in OnActivated, so the error marks match the
                // rows whenever the page appears.
                ValidateVariableTable();
            };
            Disposed += (_, _) =>
            {
                // Releases the font and the add, duplicate and delete commands built in the
                // constructor.
                _variableFont.Dispose();
                _addVariableCommand.Dispose();
                _duplicateVariableCommand.Dispose();
                _deleteVariableCommand.Dispose();
            };
        }

        #region IDeviceVariablesTable

        public Guid DeviceUniqueId => _presenter.DeviceInfo.UniqueId;

        public string DeviceName => _presenter.PageTitle;

        public void SelectTabByVariableUniqueId(Guid variableUniqueId)
        {
            // Raises OnDeviceChanged, with Guid.Empty as its argument, only when this page holds
            // the variable; otherwise nothing happens.
            if (ContainsVariable(variableUniqueId))
            {
                OnDeviceChanged?.Invoke(this, new ActionEventArgs<Guid>(Guid.Empty));
            }
        }

        #endregion

        #region IVariablesTablePage

        public bool IsInitialized { get; set; }

        public VariableMetaType VariableMetaType => VariableMetaType.Network;

        public VariablePageMode PageMode => _mode;

        public IEnumerable<BaseVariableInfo> PageVariables => _source.Select(decorator => decorator.InfoVariable);

        /// <summary>
        /// Never null: with no current row it returns EmptyVariableDecorator.Instance, whose
        /// InfoVariable callers test with IsEmpty.
        /// </summary>
        public VariableInfoBaseDecorator SelectedVariableDecorator =>
            _bindingSource.Current as VariableInfoBaseDecorator ?? EmptyVariableDecorator.Instance;

        public string Title => _presenter.PageTitle;

        /// <summary>
        /// A slot number of 2 gives "VariablesNetworkPage2", so pages of different slots keep
        /// separate configs and states.
        /// </summary>
        public string PageId => nameof(VariablesNetworkPage) + _presenter.SlotNumber;

        public bool IsOkButtonEnabled => !SelectedVariableDecorator.InfoVariable.IsEmpty;

        public void SetCurrentVariable(BaseVariableInfo variableInfo)
        {
            // The row is found by Equals on the wrapped variable; a variable that is not in the
            // list leaves the selection unchanged.
            var index = _source.ToList().FindIndex(decorator => Equals(decorator.InfoVariable, variableInfo));
            if (index >= 0)
            {
                _bindingSource.Position = index;
            }
        }

        bool IVariablesTablePage.TryCopyVariable(Guid sourceVariableInfoUId, out Guid copyVariableId)
        {
            // Guid.Empty stands for both an unknown source and a failed copy, and either one
            // returns false.
            var decorator = _source.FirstOrDefault(item => item.InfoVariable.UniqueId == sourceVariableInfoUId);
            copyVariableId = decorator == null ? Guid.Empty : CopyVariable(decorator);
            return copyVariableId != Guid.Empty;
        }

        public bool ContainsVariable(Guid variableInfoUId) =>
            variableInfoUId != Guid.Empty && _source.Any(decorator => decorator.InfoVariable.UniqueId == variableInfoUId);

        public NCommand[] GetContextMenuCommands()
        {
            // The commands are built fresh for the variable selected at this moment. In SelectOnly
            // mode, duplicate and delete are disabled and the references command gets canEdit
            // false.
            var canEdit = _mode != VariablePageMode.SelectOnly;
            var referencesCommand = ManagerVariablesCommandFactory.GetVariableReferencesCommand(SelectedVariableDecorator.InfoVariable,
                ParentForm, _variableReferenceService, canEdit);
            var duplicateCommand = ManagerVariablesCommandFactory.GetDuplicateCommand(DuplicateVariable);
            duplicateCommand.Enabled = canEdit;
            var deleteCommand = ManagerVariablesCommandFactory.GetDeleteCommand(_presenter.Document, this, _presenter.VariablesController, _variableReferenceService);
            deleteCommand.Enabled = canEdit;
            return new[] { referencesCommand, duplicateCommand, deleteCommand };
        }

        public VariablesPageConfig GetCurrentPageConfig() => _presenter.CreateCurrentPageConfig(dataGrid, PageId);

        public VariablesPageState GetCurrentPageState() => _presenter.CreateCurrentPageState(PageId, SelectedVariableDecorator);

        public string GetTitleOwnerWindow() => _mode == VariablePageMode.Default ? Resources.String547 : Resources.String211;

        public DataGridView GetDataGrid() => dataGrid;

        public bool OnClosing()
        {
            // EndEdit commits the cell being typed into, so its value is validated before closing
            // is allowed.
            dataGrid.EndEdit();
            return !HasErrors();
        }

        public bool OnOk()
        {
            // Pushes the edited cell's value to the variable while staying in edit mode; the same
            // error check then decides.
            dataGrid.CommitEdit(DataGridViewDataErrorContexts.Commit);
            return !HasErrors();
        }

        public void OnActivated()
        {
            ValidateVariableTable();
            RaiseSelectedVariable();
        }

        /// <summary>
        /// A name held twice or an address out of the map keeps the page from closing.
        /// </summary>
        public bool HasErrors()
        {
            // Validation runs first so that ErrorText reflects the current values. Rows are
            // scanned in order and only the first message is shown: with errors on rows 2 and 5,
            // only row 2's error is reported.
            ValidateVariableTable();
            var error = dataGrid.Rows.Cast<DataGridViewRow>()
                .SelectMany(row => row.Cells.Cast<DataGridViewCell>())
                .Select(cell => cell.ErrorText)
                .FirstOrDefault(text => !string.IsNullOrEmpty(text));
            if (error == null)
            {
                return false;
            }

            ShowErrorMessage(error);
            return true;
        }

        public bool CanChangeVariableType() => _mode != VariablePageMode.FixedVariableType;

        #endregion

        #region IFilterableView

        public string Filter => _filter;

        public void SetFilter(string filter)
        {
            _filter = filter ?? string.Empty;
            _presenter.FilteredVariablesByString(_dataGridBehavior, _source, _filter);
        }

        public void ClearFilter() => SetFilter(string.Empty);

        #endregion

        #region IVariablesCommandsPage

        /// <summary>
        /// Returns a new array on each call, but always the same five command objects built in the
        /// constructor.
        /// </summary>
        public IEnumerable<NCommand> VariablesCommands => new[]
        {
            _addVariableCommand,
            _duplicateVariableCommand,
            _deleteVariableCommand,
            _saveToFileCommand,
            _loadFromFileCommand
        };

        public void UpdateCommandsStatus(CommandCollection collection)
        {
            // hasVariable needs both a selected row and a real variable. Add is enabled outside
            // SelectOnly, and duplicate also needs a variable. Delete and import need Default
            // mode, and delete also needs a variable. The save command is left as it is.
            var hasVariable = dataGrid.SelectedRows.Count > 0 && !SelectedVariableDecorator.InfoVariable.IsEmpty;
            _addVariableCommand.Enabled = _mode != VariablePageMode.SelectOnly;
            _duplicateVariableCommand.Enabled = _mode != VariablePageMode.SelectOnly && hasVariable;
            _deleteVariableCommand.Enabled = _mode == VariablePageMode.Default && hasVariable;
            _loadFromFileCommand.Enabled = _mode == VariablePageMode.Default;
        }

        #endregion

        /// <summary>
        /// Every decorator placed in _source goes through here: the constructor, CreateNewVariable,
        /// CopyVariable and ReloadVariables all call it.
        /// </summary>
        private void AttachToEvents(NetworkVariableDecorator decorator)
        {
            decorator.Modified += (_, _) => _presenter.Document.IsModified = true;
            // A name change checks the name's length and then the whole table, because a duplicate
            // name involves other rows.
            decorator.NameVariableChanged += (_, _) =>
            {
                _presenter.ValidateVariableNameLength(decorator.InfoVariable);
                ValidateVariableTable();
            };
            // An address change re-marks invalid addresses on every row, not just this one.
            decorator.AddressChanged += (_, _) => _presenter.MarkInvalidAddress(dataGrid.Rows, _validator);
        }

        private void ValidateVariableTable() => _presenter.ValidateVariableTable(dataGrid.Rows, _validator);

        /// <summary>
        /// The panel of the network variables shows the parameter of the variable selected.
        /// </summary>
        private void RaiseSelectedVariable() => DomainTemplates.DomainEvents.RaiseWithDeferredCreation(() =>
            new DomainLayer.ContainersVer2.Events.NetworkVariableSelectedEvent(SelectedVariableDecorator.InfoVariable.UniqueId));

        /// <summary>
        /// A new variable takes the first free address of the device; when none is left the
        /// message says so and nothing is added.
        /// </summary>
        private void CreateNewVariable()
        {
            // With the filter "Pump", the new name is built from "Pump" instead of from the
            // default name.
            var baseName = string.IsNullOrEmpty(_filter) ? Resources.VariableDefaultName : _filter;
            NetworkVariableInfo variable;
            try
            {
                // When the presenter throws ModbusRegisterOutOfRangeException, its message is
                // shown and nothing is added to the list or the document.
                variable = _presenter.CreateVariable(_presenter.GetNextIndexedVariableName(baseName),
                    _dataGridBehavior.GetPreferVariableType(), _dataGridBehavior.StorageDescriptions);
            }
            catch (DomainLayer.ContainersVer2.Master.ModbusRegisterOutOfRangeException exception)
            {
                ShowErrorMessage(exception.Message);
                return;
            }

            var decorator = new NetworkVariableDecorator(variable, _variableReferenceService, this);
            AttachToEvents(decorator);
            // The decorator joins the grid list before the presenter records the variable and
            // revalidates; Count - 1 then selects the new last row.
            _source.Add(decorator);
            _presenter.AddVariable(variable, dataGrid.Rows, _validator);
            _bindingSource.Position = _source.Count - 1;
        }

        private void DuplicateVariable()
        {
            // Duplicating needs a real current variable, so the empty decorator is skipped.
            if (_bindingSource.Current is NetworkVariableDecorator decorator && !decorator.InfoVariable.IsEmpty)
            {
                CopyVariable(decorator);
            }
        }

        private Guid CopyVariable(NetworkVariableDecorator decorator)
        {
            NetworkVariableInfo copy;
            try
            {
                // An ArgumentOutOfRangeException from the presenter is shown as a message and
                // means no copy was made, so Guid.Empty is returned.
                copy = _presenter.DuplicateVariable((NetworkVariableInfo)decorator.InfoVariable,
                    _dataGridBehavior.StorageDescriptions, dataGrid.Rows, _validator);
            }
            catch (ArgumentOutOfRangeException exception)
            {
                ShowErrorMessage(exception.Message);
                return Guid.Empty;
            }

            var copyDecorator = new NetworkVariableDecorator(copy, _variableReferenceService, this);
            AttachToEvents(copyDecorator);
            // The copy goes directly after its original and is selected: an original at index 3
            // gives a copy at index 4.
            var index = _source.IndexOf(decorator) + 1;
            _source.Insert(index, copyDecorator);
            _bindingSource.Position = index;
            ValidateVariableTable();
            return copy.UniqueId;
        }

        /// <summary>
        /// After an import the rows are built again from the device's variables.
        /// </summary>
        private void ReloadVariables()
        {
            // List-changed events are off while the list is cleared and refilled, so the grid
            // refreshes once through ResetBindings instead of once per row.
            _source.RaiseListChangedEvents = false;
            _source.Clear();
            foreach (var decorator in _presenter.GetSourceDecorators(_variableReferenceService, this))
            {
                AttachToEvents(decorator);
                _source.Add(decorator);
            }
            _source.RaiseListChangedEvents = true;
            _source.ResetBindings();
            // The current filter is applied to the new rows, the table is revalidated, and the
            // host is told that the table was rebuilt.
            _presenter.FilteredVariablesByString(_dataGridBehavior, _source, _filter);
            ValidateVariableTable();
            VariablesTableReinitialized?.Invoke(this, EventArgs.Empty);
        }

        private void OnCellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // Header cells have index -1 and keep the default painting.
            if (e.RowIndex < 0 || e.ColumnIndex < 0)
            {
                return;
            }

            _dataGridBehavior.OnCellPainting(dataGrid.Rows[e.RowIndex].Cells[e.ColumnIndex], e.CellStyle, dataGrid.Palette);
        }

        private void OnDataGridMouseUp(object sender, MouseEventArgs args)
        {
            var hit = dataGrid.HitTest(args.X, args.Y);
            if (args.Button != MouseButtons.Right || ContextMenuShow == null || hit.RowIndex < 0 || hit.ColumnIndex < 0)
            {
                return;
            }

            // Making the clicked cell current first moves the selection, so the event carries the
            // variable under the mouse.
            dataGrid.CurrentCell = dataGrid.Rows[hit.RowIndex].Cells[hit.ColumnIndex];
            ContextMenuShow(this, new ActionEventArgs<IVariableDescriptor>(SelectedVariableDecorator.InfoVariable));
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Enter pressed outside edit mode on a real variable is taken by the page, raised as
            // EnterPressed and goes no further; in edit mode it goes on to the base handling.
            if (keyData == Keys.Enter && !dataGrid.IsCurrentCellInEditMode && !SelectedVariableDecorator.InfoVariable.IsEmpty)
            {
                EnterPressed?.Invoke(this, EventArgs.Empty);
                return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void ShowErrorMessage(string message) =>
            MessageBoxEx.Show(message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, this);

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposing the container also disposes the binding source created in it.
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
