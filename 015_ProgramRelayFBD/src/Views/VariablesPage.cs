/*
 * Shows the variables held in device memory in a grid and lets the user add, duplicate, delete,
 * sort, filter, import and export them. Each grid row is bound to a decorator that the factory
 * wraps around a variable. The decorators sit in a SourceList, and a BindingSource feeds that list
 * to the grid, so adding to or removing from the list adds or removes rows. Edits reach the
 * document through its variable manager or the presenter, and the matching decorators are then
 * inserted into or removed from the list. Name uniqueness is checked again over all rows after
 * every such change, and the page mode decides which commands are enabled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.General;
using Jalmenex.MessageBox;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ProjectSession;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Behaviors;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable;
using ProgramRelayFBD.InfrastructureLayer.Details.VariableTable;
using ProgramRelayFBD.Managers;
using Resources = ProgramRelayFBD.Properties.Resources;

namespace ProgramRelayFBD.Views
{
    /// <summary>
    /// Вкладка таблицы переменных, определенных в памяти прибора: переменные, массивы и их элементы.
    /// </summary>
    public sealed class VariablesPage : UserControl, IVariablesTablePage, IFilterableView, IVariablesCommandsPage, IArrayVariableTable
    {
        private readonly VariablesPresenter _presenter;
        private readonly DataGridBaseBehavior _dataGridBehavior;
        private readonly IVariableReferenceService _variableReferenceService;
        private readonly IVariableInfoDecoratorFactory _decoratorFactory;
        private readonly VariableController _variablesController;
        /// <summary>
        /// Only Default enables deleting and importing; SelectOnly also turns off adding and
        /// duplicating; FixedVariableType keeps those but makes CanChangeVariableType return false.
        /// </summary>
        private readonly VariablePageMode _mode;
        private readonly VariablePageSelectionMode _selectionMode;
        /// <summary>
        /// Decorators in row order; lookups, inserts, copies and PageVariables all work on this
        /// list, and the BindingSource reads from it.
        /// </summary>
        private readonly SourceList<BaseRamVariableInfoDecorator> _source;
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
        /// Never null, because SetFilter turns null into empty; it is reapplied after a reload and
        /// also serves as the base name for new variables.
        /// </summary>
        private string _filter = string.Empty;

        /// <summary>
        /// Raised from ProcessCmdKey when Enter is pressed on a named row outside edit mode.
        /// </summary>
        public event EventHandler EnterPressed;
        /// <summary>
        /// Raised at the end of ReloadVariables, once the rows have been rebuilt, filtered and
        /// validated.
        /// </summary>
        public event EventHandler VariablesTableReinitialized;
        /// <summary>
        /// Raised whenever the BindingSource's current item changes, including through Position
        /// changes made by this page.
        /// </summary>
        public event EventHandler SelectedVariableChanged;
        /// <summary>
        /// Raised on a right-click over a data cell, and only when someone has subscribed.
        /// </summary>
        public event EventHandler<ActionEventArgs<IVariableDescriptor>> ContextMenuShow;

        /// <summary>
        /// The presenter, grid behavior and decorator factory must not be null; the variable
        /// reference service is not checked and is passed as is to the command factory.
        /// </summary>
        internal VariablesPage(VariablesPresenter presenter, DataGridBaseBehavior dataGridBehavior,
            IVariableReferenceService variableReferenceService, IProjectSettingsModelRepository projectSettingsModelRepo,
            IVariableInfoDecoratorFactory decoratorFactory, VariablePageMode mode = VariablePageMode.Default,
            VariablePageSelectionMode selectionMode = VariablePageSelectionMode.Default)
        {
            _presenter = presenter ?? throw new ArgumentNullException(nameof(presenter));
            _dataGridBehavior = dataGridBehavior ?? throw new ArgumentNullException(nameof(dataGridBehavior));
            _variableReferenceService = variableReferenceService;
            _decoratorFactory = decoratorFactory ?? throw new ArgumentNullException(nameof(decoratorFactory));
            // This controller is built on the document's variable manager and is shared by every
            // delete command that the page creates.
            _variablesController = new VariableController(presenter.Document.ManagerInfoVariables, projectSettingsModelRepo);
            _mode = mode;
            _selectionMode = selectionMode;
            // The BindingSource is created inside this container, so disposing it in Dispose also
            // releases the binding.
            components = new ContainerThatFirstClearBindings(this);
            // The font follows the control's size at construction time, and the Disposed handler
            // frees it.
            _variableFont = new Font(ElementBlock.FontName, Font.Size, FontStyle.Regular);

            // The grid is a direct child of the page: the row decorators find the page that
            // rebuilds array rows through the grid's Parent.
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
            // Column names are also the keys that the sorting service receives and the ones
            // HasErrors looks up, so HasErrors expects the presenter's name column to be called
            // "NameVariable".
            dataGrid.Columns.AddRange(
                _presenter.GetNameVariableColumn(_variableFont),
                _presenter.GetTypeVariableColumn(),
                new DataGridViewCheckBoxColumn { Name = "IsRetain", HeaderText = Resources.String346, DataPropertyName = "IsRetain" },
                new DataGridViewTextBoxColumn { Name = "DefaultValue", HeaderText = Resources.String260, DataPropertyName = "DefaultValue" },
                new DataGridViewTextBoxColumn { Name = "IsUsedAsString", HeaderText = Resources.VariableTable_IsUsed, DataPropertyName = "IsUsedAsString", ReadOnly = true },
                new DataGridViewTextBoxColumn { Name = "Comment", HeaderText = Resources.String46, DataPropertyName = "Comment" });
            // With Programmatic mode the grid does not reorder rows by itself;
            // OnColumnHeaderMouseClick sorts the list and sets the glyph.
            foreach (DataGridViewColumn column in dataGrid.Columns)
            {
                column.SortMode = DataGridViewColumnSortMode.Programmatic;
            }
            Controls.Add(dataGrid);

            // This runs after dataGrid is created because CreateDecorator hands the grid to each
            // decorator.
            _source = new SourceList<BaseRamVariableInfoDecorator>(_presenter.PagesVariables.Select(CreateDecorator));
            // The behavior's filter is applied to the list before the list is bound, so hidden
            // rows never show up.
            _dataGridBehavior.Filter(_source);
            _bindingSource = new BindingSource(components) { DataSource = _source };
            _bindingSource.CurrentChanged += (_, _) => SelectedVariableChanged?.Invoke(this, EventArgs.Empty);
            dataGrid.DataSource = _bindingSource;
            // This runs after DataSource is set, so the presenter works on a grid that is already
            // bound to the decorators.
            _presenter.InitiliazeDataGrid<BaseRamVariableInfoDecorator>(dataGrid);

            _addVariableCommand = ManagerVariablesCommandFactory.GetAddCommand(CreateNewVariable, dataGrid);
            _duplicateVariableCommand = ManagerVariablesCommandFactory.GetDuplicateCommand(DuplicateVariable);
            _deleteVariableCommand = ManagerVariablesCommandFactory.GetDeleteCommand(_presenter.Document, this, _variablesController, _variableReferenceService);
            _saveToFileCommand = ManagerVariablesCommandFactory.GetSaveToFileCommand(_presenter.SaveVariablesToFile, Resources.SaveStandartVariablesToCsv);
            _loadFromFileCommand = ManagerVariablesCommandFactory.GetLoadFromFileCommand(_presenter.OpenCsvFileAndLoadVariables,
                ReloadVariables, Resources.VariableTable_ImportStandartVariablesFromCsv);

            // Editing is cancelled whenever the behavior returns false for the cell, which is how
            // read-only cells are enforced for each row.
            dataGrid.CellBeginEdit += (_, e) => e.Cancel = !_dataGridBehavior.OnCellBeginEdit(dataGrid.Rows[e.RowIndex].Cells[e.ColumnIndex]);
            dataGrid.CellPainting += OnCellPainting;
            // Handling DataError replaces the grid's default error dialog with a message from the
            // innermost exception.
            dataGrid.DataError += (_, e) => ShowErrorMessage(e.Exception.GetBaseException().Message);
            dataGrid.ColumnHeaderMouseClick += OnColumnHeaderMouseClick;
            dataGrid.MouseUp += OnDataGridMouseUp;
            // Removing a row can clear a duplicate-name error on the row that is left, so names
            // are checked again.
            dataGrid.RowsRemoved += (_, _) => ValidateVariableNames();
            _presenter.ErrorOccurred += ShowErrorMessage;
            // Column widths and name errors are set once the control is loaded and the grid has
            // rows to size and mark.
            Load += (_, _) =>
            {
                _presenter.SetColumnsWidth(dataGrid);
                ValidateVariableNames();
            };
            // Frees the font and the add, duplicate and delete commands.
            Disposed += (_, _) =>
            {
                _variableFont.Dispose();
                _addVariableCommand.Dispose();
                _duplicateVariableCommand.Dispose();
                _deleteVariableCommand.Dispose();
            };
        }

        #region IVariablesTablePage

        public bool IsInitialized { get; set; }

        public VariableMetaType VariableMetaType => VariableMetaType.Ram;

        public VariablePageMode PageMode => _mode;

        /// <summary>
        /// Projects the decorators in list order back to their variables; nothing is evaluated
        /// until the caller enumerates.
        /// </summary>
        public IEnumerable<BaseVariableInfo> PageVariables => _source.Select(decorator => decorator.InfoVariable);

        /// <summary>
        /// The empty decorator stands for no current row.
        /// </summary>
        public VariableInfoBaseDecorator SelectedVariableDecorator =>
            _bindingSource.Current as VariableInfoBaseDecorator ?? EmptyVariableDecorator.Instance;

        public string Title => Resources.DefaultVariables;

        public string PageId => nameof(VariablesPage);

        /// <summary>
        /// The OK button is enabled only when the current row holds a real variable, not the empty
        /// placeholder.
        /// </summary>
        public bool IsOkButtonEnabled => !SelectedVariableDecorator.InfoVariable.IsEmpty;

        public void SetCurrentVariable(BaseVariableInfo variableInfo)
        {
            // Matches by Equals on a snapshot of the list; if there is no match, the current
            // position stays as it was.
            var index = _source.ToList().FindIndex(decorator => Equals(decorator.InfoVariable, variableInfo));
            if (index >= 0)
            {
                _bindingSource.Position = index;
            }
        }

        /// <summary>
        /// Returns false with Guid.Empty when no row holds the id; otherwise returns true with the
        /// id of the first copy.
        /// </summary>
        bool IVariablesTablePage.TryCopyVariable(Guid sourceVariableInfoUId, out Guid copyVariableId)
        {
            var decorator = _source.FirstOrDefault(item => item.InfoVariable.UniqueId == sourceVariableInfoUId);
            copyVariableId = decorator == null ? Guid.Empty : CopyVariable(decorator);
            return copyVariableId != Guid.Empty;
        }

        /// <summary>
        /// Guid.Empty never counts as contained, even if a row's variable carries it.
        /// </summary>
        public bool ContainsVariable(Guid variableInfoUId) =>
            variableInfoUId != Guid.Empty && _source.Any(decorator => decorator.InfoVariable.UniqueId == variableInfoUId);

        /// <summary>
        /// Builds new commands on each call. The references command is tied to the variable that is
        /// current at call time, and duplicate and delete are disabled only in SelectOnly mode.
        /// </summary>
        public NCommand[] GetContextMenuCommands()
        {
            var canEdit = _mode != VariablePageMode.SelectOnly;
            var referencesCommand = ManagerVariablesCommandFactory.GetVariableReferencesCommand(SelectedVariableDecorator.InfoVariable,
                ParentForm, _variableReferenceService, canEdit);
            var duplicateCommand = ManagerVariablesCommandFactory.GetDuplicateCommand(DuplicateVariable);
            duplicateCommand.Enabled = canEdit;
            var deleteCommand = ManagerVariablesCommandFactory.GetDeleteCommand(_presenter.Document, this, _variablesController, _variableReferenceService);
            deleteCommand.Enabled = canEdit;
            return new[] { referencesCommand, duplicateCommand, deleteCommand };
        }

        public VariablesPageConfig GetCurrentPageConfig() => _presenter.CreateCurrentPageConfig(dataGrid, nameof(VariablesPage));

        public VariablesPageState GetCurrentPageState() => _presenter.CreateCurrentPageState(PageId, SelectedVariableDecorator);

        public string GetTitleOwnerWindow() => _mode == VariablePageMode.Default ? Resources.String547 : Resources.String211;

        public DataGridView GetDataGrid() => dataGrid;

        /// <summary>
        /// Ending the edit first pushes a typed but unsaved name into the row, so the check covers
        /// it.
        /// </summary>
        public bool OnClosing()
        {
            dataGrid.EndEdit();
            return !HasErrors();
        }

        /// <summary>
        /// Commits the cell that is being edited so that its value is part of the check that
        /// follows.
        /// </summary>
        public bool OnOk()
        {
            dataGrid.CommitEdit(DataGridViewDataErrorContexts.Commit);
            return !HasErrors();
        }

        public void OnActivated() => ValidateVariableNames();

        /// <summary>
        /// A name that another variable of the project holds keeps the page from closing.
        /// </summary>
        public bool HasErrors()
        {
            // Error texts are refreshed first. Then any single name cell with error text is enough
            // to show one message and return true.
            ValidateVariableNames();
            if (dataGrid.Rows.Cast<DataGridViewRow>().All(row => string.IsNullOrEmpty(row.Cells["NameVariable"].ErrorText)))
            {
                return false;
            }

            ShowErrorMessage(Resources.NameVariableIsAlreadyUsed);
            return true;
        }

        public bool CanChangeVariableType() => _mode != VariablePageMode.FixedVariableType;

        #endregion

        #region IFilterableView

        public string Filter => _filter;

        public void SetFilter(string filter)
        {
            // Stores the filter before applying it so that new variables and later reloads use the
            // same text.
            _filter = filter ?? string.Empty;
            _presenter.FilteredVariablesByString(_dataGridBehavior, _source, _filter);
        }

        public void ClearFilter() => SetFilter(string.Empty);

        #endregion

        #region IVariablesCommandsPage

        /// <summary>
        /// Builds a new array on each read, but the array holds the same five command instances
        /// made in the constructor.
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
            // Needs both a selected row and a non-empty current variable, because the current item
            // can exist without a selected row.
            var hasVariable = dataGrid.SelectedRows.Count > 0 && !SelectedVariableDecorator.InfoVariable.IsEmpty;
            _addVariableCommand.Enabled = _mode != VariablePageMode.SelectOnly;
            _duplicateVariableCommand.Enabled = _mode != VariablePageMode.SelectOnly && hasVariable;
            _deleteVariableCommand.Enabled = _mode == VariablePageMode.Default && hasVariable;
            _loadFromFileCommand.Enabled = _mode == VariablePageMode.Default;
        }

        #endregion

        #region IArrayVariableTable

        /// <summary>
        /// A change in element count rebuilds the whole table, so the id is not used.
        /// </summary>
        public void UpdateArrayElementsCount(Guid arrayVariableId) => ReloadVariables();

        /// <summary>
        /// A change in element type only needs a repaint, because the rows themselves stay the
        /// same.
        /// </summary>
        public void UpdateArrayVariableElementsType(Guid arrayVariableId) => dataGrid.Invalidate();

        /// <summary>
        /// The index is clamped into the list's range. For example, with 4 rows an index of 10
        /// appends at 4 and an index of -3 inserts at 0.
        /// </summary>
        public void InsertVariableAtRow(BaseVariableInfo newVariableInfo, int rowIndex) =>
            _source.Insert(Math.Max(0, Math.Min(rowIndex, _source.Count)), CreateDecorator(newVariableInfo));

        /// <summary>
        /// Returns -1 when no row holds the id.
        /// </summary>
        public int GetVariableRowIndex(Guid variableInfoId) =>
            _source.ToList().FindIndex(decorator => decorator.InfoVariable.UniqueId == variableInfoId);

        public void RemoveVariable(Guid variableInfoId)
        {
            var index = GetVariableRowIndex(variableInfoId);
            if (index >= 0)
            {
                _source.RemoveAt(index);
            }
        }

        public void AddArrayVariable(Guid arrayVariableId, int rowIndex)
        {
            // The descriptor is cast to BaseVariableInfo so that it can be wrapped by a decorator
            // like any other row.
            var arrayVariable = (BaseVariableInfo)_presenter.Document.ManagerInfoVariables.GetVariableDescriptor(arrayVariableId);
            InsertVariableAtRow(arrayVariable, rowIndex);
            // Elements are inserted in reverse order at rowIndex + 1, so each insert pushes the
            // ones before it down. With elements e0, e1, e2, the rows end up as array, e0, e1, e2.
            foreach (var element in _presenter.Document.ManagerInfoVariables.GetArrayElements(arrayVariableId).Reverse())
            {
                InsertVariableAtRow(element, rowIndex + 1);
            }
        }

        public void UpdateVisibleVariables() => _presenter.FilteredVariablesByString(_dataGridBehavior, _source, _filter);

        #endregion

        /// <summary>
        /// Each decorator gets the grid and OnVariableNameChanged, so a rename in any row triggers
        /// checks over the whole table.
        /// </summary>
        private BaseRamVariableInfoDecorator CreateDecorator(BaseVariableInfo variableInfo) =>
            _decoratorFactory.CreateRamVariableDecorator(variableInfo, dataGrid, OnVariableNameChanged);

        private void OnVariableNameChanged(object sender, EventArgs e)
        {
            // Length is checked only for non-empty names, but uniqueness is checked again in every
            // case.
            if (sender is VariableInfoBaseDecorator decorator && !string.IsNullOrEmpty(decorator.InfoVariable.NameVariable))
            {
                _presenter.ValidateVariableNameLength(decorator.InfoVariable);
            }
            ValidateVariableNames();
        }

        /// <summary>
        /// Marks the name cells of all rows with the message wherever NameVariableUniquenessService
        /// reports a clash.
        /// </summary>
        private void ValidateVariableNames() =>
            _presenter.SetVariableNameCellErrorText(dataGrid.Rows.Cast<DataGridViewRow>(), Resources.NameVariableIsAlreadyUsed,
                NameVariableUniquenessService.Instance);

        /// <summary>
        /// The filter text names a new variable, so it shows under the filter; without one the
        /// default name is taken, and an index makes either unique.
        /// </summary>
        private void CreateNewVariable()
        {
            var baseName = string.IsNullOrEmpty(_filter) ? Resources.VariableDefaultName : _filter;
            // The type comes from the behavior's preferred type, and the owner is the current
            // document.
            var variable = new VariableInfo(_dataGridBehavior.GetPreferVariableType())
            {
                NameVariable = _presenter.GetNextIndexedVariableName(baseName),
                OwnerUniqueId = _presenter.Document.UniqueId
            };
            // The variable is added to the document before its decorator, so the row always stands
            // for a variable the document holds; IsModified marks the project as unsaved.
            _presenter.Document.ManagerInfoVariables.Add(variable);
            _presenter.Document.IsModified = true;

            _source.Add(CreateDecorator(variable));
            // Selects the new last row, which raises SelectedVariableChanged.
            _bindingSource.Position = _source.Count - 1;
            ValidateVariableNames();
        }

        private void DuplicateVariable()
        {
            // Does nothing when there is no current row or when it is the empty placeholder.
            if (_bindingSource.Current is BaseRamVariableInfoDecorator decorator && !decorator.InfoVariable.IsEmpty)
            {
                CopyVariable(decorator);
            }
        }

        /// <summary>
        /// The copy, and the elements of an array, go right after the row copied from.
        /// </summary>
        private Guid CopyVariable(BaseRamVariableInfoDecorator decorator)
        {
            // Example: for a source at index 2 that yields three copies, they go to 3, 4 and 5,
            // and Position 3 selects the first copy, whose id is returned.
            var rowIndex = _source.IndexOf(decorator);
            var copies = _presenter.DuplicateVariable(decorator.InfoVariable).ToList();
            for (var i = 0; i < copies.Count; i++)
            {
                _source.Insert(rowIndex + 1 + i, CreateDecorator(copies[i]));
            }
            _bindingSource.Position = rowIndex + 1;
            ValidateVariableNames();
            return copies.First().UniqueId;
        }

        /// <summary>
        /// After an import the rows are built again from the document's variables; the rows are
        /// removed one by one with the list's events, so that the list's copy that its filter
        /// shows from loses them too.
        /// </summary>
        private void ReloadVariables()
        {
            // The filter is cleared before the removals, so that every row is reachable while the
            // list is emptied.
            _source.Filter(null);
            while (_source.Count > 0)
            {
                _source.RemoveAt(0);
            }
            // Rows are rebuilt from the presenter's current variables, and then the stored filter
            // is reapplied to them.
            _source.AddRange(_presenter.PagesVariables.Select(CreateDecorator), true);
            _presenter.FilteredVariablesByString(_dataGridBehavior, _source, _filter);
            ValidateVariableNames();
            VariablesTableReinitialized?.Invoke(this, EventArgs.Empty);
        }

        private void OnColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            var column = dataGrid.Columns[e.ColumnIndex];
            // Ascending toggles to descending, while no glyph or a descending glyph gives
            // ascending, so the first click on a column sorts it ascending.
            var direction = column.HeaderCell.SortGlyphDirection == SortOrder.Ascending
                ? ListSortDirection.Descending
                : ListSortDirection.Ascending;
            new SortRamVariablesTableService().SortByColumn(_source, column.Name, direction);
            // The list is reordered in place, so ResetBindings makes the grid redraw every row in
            // the new order.
            _source.ResetBindings();
            // In Programmatic mode the grid does not set the glyph, so it is set here and read
            // back on the next click.
            column.HeaderCell.SortGlyphDirection = direction == ListSortDirection.Ascending ? SortOrder.Ascending : SortOrder.Descending;
        }

        private void OnCellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // Header cells report -1 for their row or column index and are left to the default
            // painting.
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

            // The clicked cell is made current first, so SelectedVariableDecorator is the clicked
            // row when the event is raised.
            dataGrid.CurrentCell = dataGrid.Rows[hit.RowIndex].Cells[hit.ColumnIndex];
            ContextMenuShow(this, new ActionEventArgs<IVariableDescriptor>(SelectedVariableDecorator.InfoVariable));
        }

        /// <summary>
        /// Enter on a named row outside editing picks the variable.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Returning true consumes Enter, so the grid does not move down a row. While a cell is
            // being edited, Enter goes on to the grid to commit the edit.
            if (keyData == Keys.Enter && !dataGrid.IsCurrentCellInEditMode && !SelectedVariableDecorator.InfoVariable.IsEmpty)
            {
                EnterPressed?.Invoke(this, EventArgs.Empty);
                return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// The message box is owned by this page, so it opens over the window that hosts the page.
        /// </summary>
        private void ShowErrorMessage(string message) =>
            MessageBoxEx.Show(message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, this);

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposing the container also disposes the BindingSource that was created inside
                // it.
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
