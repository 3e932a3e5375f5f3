/*
 * Shows the variables of devices on an RS-485 network in one grid, with one tab per device, and
 * lets the user add, copy, rename and edit them while errors are shown in the cells. At
 * construction each device gets its own binding source of decorators, stored in the presenter's
 * Sources map by device id. Switching tabs rebinds the grid to the presenter's current source, and
 * the switch is refused while the shown grid has error text. Decorator events route edits back
 * here: changing events ask the presenter to validate and may cancel, while changed events re-mark
 * address, function and name errors across all rows. New or copied variables are registered with
 * the presenter's variables controller and mark the document modified, and the _incorrectInput
 * flag carries a rejected edit from the changing handlers to OnOk.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.Behaviors;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.MessageBox;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ProjectSession;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable;
using ProgramRelayFBD.Managers;
using ProgramRelayFBD.Properties;
using Resources = ProgramRelayFBD.Properties.Resources;

namespace ProgramRelayFBD.Views
{
    /// <summary>
    /// Вкладка таблицы переменных для устройства из сети RS-485.
    /// </summary>
    public sealed class VariablesRemoteDevicePage : UserControl, IVariablesTablePage, IDeviceVariablesTable, IFilterableView, IVariablesCommandsPage
    {
        #region Events

        /// <summary>
        /// Событие нажатия клавиши ввода.
        /// </summary>
        public event EventHandler EnterPressed;

        /// <summary>
        /// Событие переинициализации таблицы переменных.
        /// </summary>
        public event EventHandler VariablesTableReinitialized;

        /// <summary>
        /// Событие, возникающее при смене текущей переменной.
        /// </summary>
        public event EventHandler SelectedVariableChanged;

        /// <summary>
        /// Событие, возникающее перед открытием контекстного меню.
        /// </summary>
        public event EventHandler<ActionEventArgs<IVariableDescriptor>> ContextMenuShow;

        /// <summary>
        /// Raised with an ActionEventArgs&lt;Guid&gt;. After a tab switch it carries the previously
        /// selected device id; after SelectTabByVariableUniqueId it carries Guid.Empty.
        /// </summary>
        public event EventHandler OnDeviceChanged;

        #endregion

        #region Public members

        /// <summary>
        /// Уникальный ID устройства.
        /// </summary>
        public Guid DeviceUniqueId => _presenter.SelectedDeviceUniqueId;

        public string DeviceName => _presenter.SelectedDeviceName;

        public string Title => _presenter.PageTitle;

        public bool IsInitialized { get; set; }

        /// <summary>
        /// Уникальный идентификатор страницы.
        /// </summary>
        public string PageId
        {
            // Gives one id per network interface, so pages for different interfaces don't collide.
            // When the presenter reports no interface id (Guid.Empty), the bare class name is
            // used.
            get
            {
                var id = _presenter.InterfaceId;
                return id != Guid.Empty
                    ? nameof(VariablesRemoteDevicePage) + id
                    : nameof(VariablesRemoteDevicePage);
            }
        }

        public VariableMetaType VariableMetaType => VariableMetaType.Remote;

        public VariablePageMode PageMode => _mode;

        /// <summary>
        /// Evaluated on each get. It keeps only remote network variables whose device model unique
        /// id matches the currently selected device, so the result follows the selected tab.
        /// </summary>
        public IEnumerable<BaseVariableInfo> PageVariables => _presenter.GetVariables(item =>
            item is RemoteNetworkVariableInfo remote && remote.VariableModel.DeviceModelInfo.UniqueId == DeviceUniqueId);

        public VariableInfoBaseDecorator SelectedVariableDecorator
        {
            // Never returns null: when the binding source has no current item, or that item's
            // variable has no name (such as a blank new row), the shared EmptyVariableDecorator
            // instance is returned instead.
            get
            {
                var decorator = (VariableInfoBaseDecorator)((BindingSource)dataGrid.DataSource).Current;
                return !string.IsNullOrEmpty(decorator?.InfoVariable.NameVariable) ? decorator : EmptyVariableDecorator.Instance;
            }
        }

        public bool IsOkButtonEnabled => true;

        #endregion

        #region Ctor

        /// <summary>
        /// Creates the components container before InitializeComponent, because the binding sources
        /// built later in InitSources are owned by it and are disposed together with it in Dispose.
        /// </summary>
        private VariablesRemoteDevicePage()
        {
            components = new ContainerThatFirstClearBindings(this);
            InitializeComponent();

            // All three fonts derive from the control's font, or from the block font at the same
            // size, and are owned here. The Disposed handler below releases them together with the
            // disposable page commands.
            _fontSelected = new Font(Font, FontStyle.Bold);
            _variableFont = new Font(ElementBlock.FontName, Font.Size, FontStyle.Regular);
            _fontWaterMark = new Font(Font, FontStyle.Italic);

            Load += OnLoad;
            Disposed += delegate
            {
                _fontSelected.Dispose();
                _variableFont.Dispose();
                _fontWaterMark.Dispose();
                _addVariableCommand?.Dispose();
                _deleteVariableCommand?.Dispose();
                _duplicateVariableCommand?.Dispose();
            };
        }

        /// <summary>
        /// The order of steps matters: the sources must exist before the grid is bound to the
        /// presenter's current source, and the tabs are filled before the selection handler is
        /// attached.
        /// </summary>
        internal VariablesRemoteDevicePage(VariablesRemoteDevicePresenter presenter, DataGridBaseBehavior dataGridBehavior, IVariableReferenceService variableReferenceService, VariablePageMode mode = VariablePageMode.Default)
            : this()
        {
            _presenter = presenter;
            _dataGridBehavior = dataGridBehavior;
            _variableReferenceService = variableReferenceService;

            _mode = mode;

            InitSources(presenter);
            InitializeTabs();
            tabStrip.SelectedTabChanged += OnSelectedTabChanged;

            dataGrid.DataSource = _presenter.CurrentSource;
            dataGrid.MouseUp += DataGridOnMouseUp;
            dataGrid.Sorted += OnDataGridSorted;
            
            // The drag payload of a row is its variable's UniqueId. Rows not bound to a
            // RemoteVariableDecorator give null.
            this.dataGrid.GetDragDropDataFunc = (row) => (row.DataBoundItem as RemoteVariableDecorator)?.InfoVariable?.UniqueId; 
            
            // The page cannot be built for a device description without a Modbus master. The
            // resulting ArgumentNullException carries a localized message.
            if (presenter.Document.DeviceDescription.MasterModbus == null)
            {
                throw new ArgumentNullException(nameof(presenter.Document.DeviceDescription.MasterModbus), Resources.MasterModbusError);
            }

            // The first lambda marks the NameVariable column as the place where a new row is
            // typed. The second creates an unnamed variable, but only while no filter text is set.
            var dgvNewRowBehavior = new AddNewRowBehavior(this, dataGrid,
                                                          cell => string.Equals(cell.OwningColumn.Name, nameof(RemoteVariableDecorator.NameVariable),
                                                                                StringComparison.Ordinal),
                                                          () =>
                                                          {
                                                              if (string.IsNullOrEmpty(Filter))
                                                              {
                                                                  CreateVariable();
                                                              }
                                                          })
            {
                // In SelectOnly mode the new-row behaviour works in select mode only.
                IsSelectedModeOnly = (_mode == VariablePageMode.SelectOnly)
            };

            dgvNewRowBehavior.Optimize();
            
            // When the behaviour commits a new row, its variable info is registered with the
            // controller through AddNewVariable. That marks the document modified and revalidates
            // every row.
            dgvNewRowBehavior.ItemAdding += (_, variableDecorator) =>
                                            {
                                                var info = (INetworkVariableInfo)((VariableInfoBaseDecorator)variableDecorator).InfoVariable;
                                                AddNewVariable(info);
                                            };

            // The add command also gets the grid; the delete command works on the document, this
            // page, the variables controller and the reference service.
            _addVariableCommand = ManagerVariablesCommandFactory.GetAddCommand(CreateNewVariable, this.dataGrid);
            _duplicateVariableCommand  = ManagerVariablesCommandFactory.GetDuplicateCommand(DuplicateVariable);
            _deleteVariableCommand = ManagerVariablesCommandFactory.GetDeleteCommand(_presenter.Document, this, _presenter.VariablesController, _variableReferenceService);
            _saveToFileCommand = ManagerVariablesCommandFactory.GetSaveToFileCommand(_presenter.SaveVariablesToFile, Resources.SaveNetworkVariablesToCsv);
            _loadFromFileCommand = ManagerVariablesCommandFactory.GetEmptyCommand(Resources.VariableTable_ImportNetworkVariablesFromCsv,
                                                                                  Resources.VariableTable_ImportNetworkVariablesFromCsv,
                                                                                  Resources.LoadToLibrary_16);

            // Both file commands start disabled. The load command is an empty command that carries
            // only resource text and an icon.
            _saveToFileCommand.Enabled = false;
            _loadFromFileCommand.Enabled = false;

            _presenter.InitiliazeDataGrid<RemoteVariableDecorator>(dataGrid);

            dataGrid.RowsRemoved += DataGridRowsRemoved;
            dataGrid.Resize += DataGridOnResize;
            // This handler detaches itself on first use, so the presenter sets column widths
            // exactly once: at the first resize, when the grid has real dimensions.
            dataGrid.Resize += OnFirstResizeInitColumnsWidth;
            dataGrid.Paint += DataGridOnPaint;

            _presenter.ErrorOccurred += ShowErrorMessage;
        }
        #endregion

        #region Methods for init

        /// <summary>
        /// For each device id, the presenter's variables are filtered to those the presenter says
        /// that device owns. They are copied into a list, wrapped in decorators whose events are
        /// hooked, filtered by the grid behaviour and stored in presenter.Sources as a
        /// BindingSource owned by components.
        /// </summary>
        private void InitSources(VariablesRemoteDevicePresenter presenter)
        {
            foreach (var deviceId in presenter.GetDeviceUniqueIds())
            {
                var sourceList = new SourceList<RemoteVariableDecorator>(
                    new List<BaseVariableInfo>(presenter.GetVariables(item =>
                                                                          item is RemoteNetworkVariableInfo
                                                                                      remote &&
                                                                                  presenter
                                                                                     .IsDeviceOwnerOfVariable(deviceId,
                                                                                       remote.VariableModel.VariableId)))
                   .Select(item => new RemoteVariableDecorator((RemoteNetworkVariableInfo)item,
                                                               _variableReferenceService, this)));

                foreach (RemoteVariableDecorator decorator in sourceList)
                {
                    AttachToEvents(decorator);
                }

                _dataGridBehavior.Filter(sourceList);
                var dataSourceList = new BindingSource(components) { DataSource = sourceList };
                presenter.Sources[deviceId] = dataSourceList;
            }
        }

        private void InitializeTabs()
        {
            // In each tuple the first item becomes the tab text and the second is kept in the
            // tab's Param.
            foreach (var (item1, item2) in _presenter.GetDeviceTabData())
            {
                tabStrip.Tabs.Add(new NTab(item1, string.Empty) { Param = item2 });
            }
        }

        /// <summary>
        /// Runs only for a right click with a ContextMenuShow subscriber on a real cell; header
        /// hits report index -1 and are ignored.
        /// </summary>
        private void DataGridOnMouseUp(object o, MouseEventArgs args)
        {
            if (args.Button != MouseButtons.Right)
            {
                return;
            }

            var handler = ContextMenuShow;
            if (handler == null)
            {
                return;
            }

            DataGridView.HitTestInfo row = dataGrid.HitTest(args.X, args.Y);
            if (row.ColumnIndex == -1 || row.RowIndex == -1)
            {
                return;
            }

            DataGridViewCell cell = dataGrid.Rows[row.RowIndex].Cells[row.ColumnIndex];
            // The clicked cell is made current before the event is raised, so selection-based
            // members such as SelectedVariableDecorator refer to the clicked row. Refresh repaints
            // the grid with the new current cell.
            dataGrid.CurrentCell = cell;
            dataGrid.Refresh();

            var result =
                new ActionEventArgs<IVariableDescriptor>(((RemoteVariableDecorator)dataGrid.Rows[row.RowIndex].DataBoundItem).InfoVariable);
            handler(this, result);
        }

        private void OnFirstResizeInitColumnsWidth(object sender, EventArgs e)
        {
            dataGrid.Resize -= OnFirstResizeInitColumnsWidth;
            _presenter.SetColumnsWidth(dataGrid);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Registers the model with the variables controller and marks the document modified. It
        /// then rechecks names and addresses on every row, because a new variable can clash with
        /// existing ones.
        /// </summary>
        private void AddNewVariable(INetworkVariableInfo varInfo)
        {
            _presenter.VariablesController.AddVariableModelFromDescriptor(varInfo);
            _presenter.Document.IsModified = true;
            ValidateVariableNames();
            MarkInvalidAddress();
        }

        private void CreateNewVariable()
        {
            // The typed filter text is used as the base name when present, otherwise the default
            // variable name. The presenter then returns the next indexed name built from that
            // base.
            var nameVariable = string.IsNullOrEmpty(_filter) ? ProgramRelayFBD.Properties.Resources.VariableDefaultName : _filter;
            CreateVariable(_presenter.GetNextIndexedVariableName(nameVariable));
        }

        /// <summary>
        /// With a null name (from the new-row behaviour), the variable is only appended and shown.
        /// Registration with the controller happens here only for named variables, through
        /// AddNewVariable.
        /// </summary>
        private void CreateVariable(string name = null)
        {
            VariableType variableType = _dataGridBehavior.GetPreferVariableType();

            // The variable is created on the device of the selected tab. If the presenter refuses,
            // nothing is added to the grid.
            if (!_presenter.TryCreateVariable(variableType, tabStrip.SelectedIndex, out RemoteNetworkVariableInfo varInfo, name))
            {
                return;
            }
            var source = (BindingSource)dataGrid.DataSource;

            var decorator = CreateVariableDecorator(varInfo);

            var createVariableWithSpecialName = !string.IsNullOrWhiteSpace(name);
            var filterEmpty = string.IsNullOrWhiteSpace(_filter);
            // A named variable with no filter is inserted one place before the end of the source.
            // For example, Count 5 gives index 4, while Count 1 or 0 gives index 0. In every other
            // case it is appended.
            if (filterEmpty && createVariableWithSpecialName)
            {
                source.Insert(source.Count - 1 > 0 ? source.Count - 1 : 0, decorator);
            }
            else
            {
                source.Add(decorator);
            }

            // The grid scrolls to the last visible row. Only a decorator with a name becomes the
            // current item, and the control then takes focus.
            var lastVisibleRow =
                dataGrid.Rows.Cast<DataGridViewRow>().LastOrDefault(r => r.Visible);

            if (lastVisibleRow != null)
            {
                dataGrid.FirstDisplayedScrollingRowIndex = lastVisibleRow.Index;

                if (decorator.NameVariable != null)
                {
                    source.Position = source.IndexOf(decorator);
                    Focus();
                }
            }

            if (!createVariableWithSpecialName)
            {
                return;
            }
            AddNewVariable(varInfo);

            // After registration, a filtered view stops here. Otherwise, if the last item in the
            // source still has a blank name, the presenter gives it the next free address on the
            // selected device.
            if (!filterEmpty)
            {
                return;
            }

            var model = (RemoteVariableDecorator)source[source.Count - 1];
            if (string.IsNullOrWhiteSpace(model.NameVariable))
            {
                _presenter.SetNextFreeVariableAddress(tabStrip.SelectedIndex, model);
            }
        }

        /// <summary>
        /// Every decorator made for the grid goes through AttachToEvents, so that edits in any row
        /// reach the validation handlers.
        /// </summary>
        private RemoteVariableDecorator CreateVariableDecorator(RemoteNetworkVariableInfo varInfo)
        {
            var decorator = new RemoteVariableDecorator(varInfo, _variableReferenceService, this);
            AttachToEvents(decorator);
            return decorator;
        }

        /// <summary>
        /// Handlers for the same event run in the order they were attached. On a type change,
        /// invalid functions are therefore reset to defaults before addresses are re-marked. The
        /// Changing handlers can cancel the edit; the Changed handlers only refresh error marks.
        /// </summary>
        private void AttachToEvents(RemoteVariableDecorator decorator)
        {
            decorator.Modified += (a, b) => _presenter.Document.IsModified = true;

            decorator.RegisterChanging += OnRegisterChanging;
            decorator.RegisterChanged += OnDecoratorParamsChanged;

            decorator.BitChanging += OnBitChanging;
            decorator.BitChanged += OnDecoratorParamsChanged;

            decorator.TypeChanged += OnDecoratorTypeChanged;
            decorator.TypeChanged += OnDecoratorParamsChanged;

            decorator.ReadFuncChanged += OnDecoratorReadFuncChanged;
            decorator.ReadFuncChanged += OnDecoratorParamsChanged;

            decorator.WriteFuncChanged += OnDecoratorWriteFuncChanged;
            decorator.WriteFuncChanged += OnDecoratorParamsChanged;

            decorator.NameVariableChanged += OnDecoratorNameVariableChanged;
        }

    
        /// <summary>
        /// Removing or sorting rows changes which rows exist and their order. Because error text
        /// lives on row cells, both name and address marks are recomputed.
        /// </summary>
        private void DataGridRowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            ValidateVariableNames();
            MarkInvalidAddress();
        }

        private void OnDataGridSorted(object o, EventArgs eventArgs)
        {
            ValidateVariableNames();
            MarkInvalidAddress();
        }

        private void DataGridOnResize(object sender, EventArgs eventArgs)
        {
            dataGrid.Invalidate();
        }

        /// <summary>
        /// When the grid has no rows, the not-found text is drawn centred horizontally, at half of
        /// the height plus the header height. For example, a height of 322 and headers of 20 give y
        /// = 171.
        /// </summary>
        private void DataGridOnPaint(object sender, PaintEventArgs e)
        {
            if (dataGrid.RowCount == 0)
            {
                e.Graphics.DrawString(Resources.VariableSearchNotFound, Font,
                                      new SolidBrush(SystemColors.ActiveCaptionText),
                                      new Point(dataGrid.Width / 2, (dataGrid.Height + dataGrid.ColumnHeadersHeight) / 2),
                                      new StringFormat { Alignment = StringAlignment.Center });
            }
        }

        /// <summary>
        /// Name uniqueness is rechecked across all rows first, and then the presenter checks the
        /// length of the renamed variable. A sender that is not a VariableInfoBaseDecorator throws
        /// InvalidOperationException.
        /// </summary>
        private void OnDecoratorNameVariableChanged(object o, EventArgs eventArgs)
        {
            ValidateVariableNames();
            var varInfoDecorator = o as VariableInfoBaseDecorator ?? throw new InvalidOperationException();
            _presenter.ValidateVariableNameLength(varInfoDecorator.InfoVariable);
        }

        /// <summary>
        /// The presenter reacts to the new write function first. Then the row's write-function cell
        /// gets error text or is cleared, depending on the validation result.
        /// </summary>
        private void OnDecoratorWriteFuncChanged(object sender, EventArgs e)
        {
            var decorator = sender as RemoteVariableDecorator;
            if (decorator == null)
            {
                return;
            }

            _presenter.HandleWriteFunctionChanged(decorator);
            MarkWriteFunction(decorator, IsWriteFunctionValid(decorator));
        }

        private void OnDecoratorReadFuncChanged(object sender, EventArgs e)
        {
            var decorator = sender as RemoteVariableDecorator;
            if (decorator == null)
            {
                return;
            }

            _presenter.HandleReadFunctionChanged(decorator);
            MarkReadFunction(decorator, IsReadFunctionValid(decorator));
        }

        /// <summary>
        /// After a type change, a read or write function that is no longer valid for the new type
        /// is replaced by the presenter's default. Valid functions are kept.
        /// </summary>
        private void OnDecoratorTypeChanged(object sender, EventArgs e)
        {
            var decorator = sender as RemoteVariableDecorator;
            if (decorator == null)
            {
                return;
            }

            if (!IsReadFunctionValid(decorator))
            {
                _presenter.SetDefaultReadFunction(decorator);
            }

            if (!IsWriteFunctionValid(decorator))
            {
                _presenter.SetDefaultWriteFunction(decorator);
            }
        }
        
        /// <summary>
        /// The new bit value is validated by the presenter, which can report through
        /// ShowErrorMessage. A rejected value cancels the change and sets _incorrectInput so that
        /// OnOk can keep the dialog open.
        /// </summary>
        private void OnBitChanging(object sender, CancelableEventArgs e)
        {
            e.Cancel =
                !_presenter.ValidateParameter(e.NewValue, (RemoteVariableDecorator)sender,
                                              Rs485ValidatingParameter.GroupCountBit, ShowErrorMessage);

            _incorrectInput = e.Cancel;
        }

        /// <summary>
        /// Same flow as OnBitChanging, for the register address checked against the address group
        /// rule.
        /// </summary>
        private void OnRegisterChanging(object sender, CancelableEventArgs e)
        {
            e.Cancel =
                !_presenter.ValidateParameter(e.NewValue, (RemoteVariableDecorator)sender,
                                              Rs485ValidatingParameter.GroupAddress, ShowErrorMessage);

            _incorrectInput = e.Cancel;
        }
        
        private void OnDecoratorParamsChanged(object sender, EventArgs e)
        {
            MarkInvalidAddress();
        }

        /// <summary>
        /// Walks every row. Rows with no variable name have their address error cleared. A named
        /// row is flagged when its register fails either the correct-address or the group-address
        /// check; the null callback keeps this bulk pass silent, without message boxes.
        /// </summary>
        private void MarkInvalidAddress()
        {
            foreach (DataGridViewRow dataGridViewRow in dataGrid.Rows)
            {
                var decorator = dataGridViewRow.DataBoundItem as RemoteVariableDecorator;

                if (decorator != null)
                {
                    if (String.IsNullOrEmpty(decorator.NameVariable))
                    {
                        dataGridViewRow.Cells["RegisterString"].ErrorText = string.Empty;
                        continue;
                    }

                    var modbusVariable = ((RemoteNetworkVariableInfo)decorator.InfoVariable).VariableModel;
                    if (!_presenter.ValidateParameter(modbusVariable.Register, decorator,
                            Rs485ValidatingParameter.CorrectAddress, null) ||
                        !_presenter.ValidateParameter(modbusVariable.Register, decorator,
                            Rs485ValidatingParameter.GroupAddress, null))
                    {
                        dataGridViewRow.Cells["RegisterString"].ErrorText = Jalmenex.ExternalInterfaces.Properties.Resources.VariableAddressError;
                    }
                    else
                    {
                        dataGridViewRow.Cells["RegisterString"].ErrorText = string.Empty;
                    }

                }
            }
        }
        
        /// <summary>
        /// The decorator's info must be a RemoteNetworkVariableInfo, otherwise
        /// InvalidOperationException is thrown. The read function is validated without an error
        /// callback, so no message is shown.
        /// </summary>
        private  bool IsReadFunctionValid(VariableInfoBaseDecorator decorator)
        {
            var info = decorator.InfoVariable as RemoteNetworkVariableInfo;
            if (info == null)
            {
                throw new InvalidOperationException();
            }

            return _presenter.ValidateParameter(info.VariableModel.ReadFunction, (RemoteVariableDecorator) decorator,
                                                Rs485ValidatingParameter.GroupReadFunc, null);
        }

        /// <summary>
        /// Finds the row bound to this exact decorator and throws InvalidOperationException when
        /// the current grid has no such row. An empty error text clears the mark.
        /// </summary>
        private void MarkReadFunction(VariableInfoBaseDecorator decorator, bool isValid)
        {
            DataGridViewRow row = dataGrid.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => r.DataBoundItem == decorator);

            if (row == null)
            {
                throw new InvalidOperationException();
            }

            var errorText = isValid ? String.Empty : Jalmenex.ExternalInterfaces.Properties.Resources.ReadWriteFuncError;
            row.Cells["ReadFunction"].ErrorText = errorText;
        }

        /// <summary>
        /// Mirror of IsReadFunctionValid, for the write function.
        /// </summary>
        private bool IsWriteFunctionValid(VariableInfoBaseDecorator decorator)
        {
            var info = decorator.InfoVariable as RemoteNetworkVariableInfo;
            if (info == null)
            {
                throw new InvalidOperationException();
            }
            return _presenter.ValidateParameter(info.VariableModel.WriteFunction, (RemoteVariableDecorator)decorator,
                                                Rs485ValidatingParameter.GroupWriteFunc, null);
        }

        /// <summary>
        /// Mirror of MarkReadFunction, for the write-function cell.
        /// </summary>
        private void MarkWriteFunction(VariableInfoBaseDecorator decorator, bool isValid)
        {
            DataGridViewRow row = dataGrid.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => r.DataBoundItem == decorator);

            if (row == null)
            {
                throw new InvalidOperationException();
            }

            var errorText = isValid ? string.Empty : Jalmenex.ExternalInterfaces.Properties.Resources.ReadWriteFuncError;
            row.Cells["WriteFunction"].ErrorText = errorText;
        }

        /// <summary>
        /// Modal message with the application title and an exclamation icon, owned by this page. It
        /// is also passed to the presenter as its error callback.
        /// </summary>
        private void ShowErrorMessage(string message)
        {
            MessageBoxEx.Show(message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation,
                              this);
        }

        public void OnActivated()
        {
            ValidateVariableNames();
        }

        /// <summary>
        /// Column indexes are looked up by property name, so the check follows the columns whatever
        /// their order. The first row found with error text in its address, read-function or
        /// write-function cell shows a message with the selected device name and returns true.
        /// </summary>
        public bool HasErrors()
        {
            var addressColumnIndex = dataGrid.Columns.IndexOf(dataGrid.Columns[nameof(RemoteVariableDecorator.RegisterString)]);
            var readFuncColumnIndex = dataGrid.Columns.IndexOf(dataGrid.Columns[nameof(RemoteVariableDecorator.ReadFunction)]);
            var writeFuncColumnIndex = dataGrid.Columns.IndexOf(dataGrid.Columns[nameof(RemoteVariableDecorator.WriteFunction)]);

            for (var index = 0; index < dataGrid.RowCount; index++)
            {
                var row = dataGrid.Rows[index];

                if (string.IsNullOrEmpty((row.DataBoundItem as BaseVariableInfo)?.NameVariable))
                {
                    if (!string.IsNullOrEmpty(row.Cells[addressColumnIndex].ErrorText)
                        || !string.IsNullOrEmpty(row.Cells[readFuncColumnIndex].ErrorText)
                        || !string.IsNullOrEmpty(row.Cells[writeFuncColumnIndex].ErrorText))
                    {
                        MessageBoxEx.Show(
                                          string.Format(Jalmenex.ExternalInterfaces.Properties.Resources.InvalidParams,
                                                        _presenter.SelectedDeviceName), Brand.Current.AppTitle,
                                          MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, this);
                        return true;
                    }
                }
            }
            return false;
        }

        public DataGridView GetDataGrid()
        {
            return dataGrid;
        }
        
        /// <summary>
        /// A negative index means the variable belongs to no tab, and nothing changes. Otherwise
        /// the tab is selected, and OnDeviceChanged is raised with Guid.Empty.
        /// </summary>
        public void SelectTabByVariableUniqueId(Guid variableUniqueId)
        {
            var tabIndex = _presenter.GetTabIndexByVariableId(variableUniqueId);
            if (tabIndex < 0)
            {
                return;
            }
            
            tabStrip.SelectedIndex = tabIndex;
            OnDeviceChanged?.Invoke(this, new ActionEventArgs<Guid>(Guid.Empty));
        }

        /// <summary>
        /// Null or unknown variables are ignored. The grid is rebound to the presenter's current
        /// source, and the matching item, compared by Equals on its info, becomes the current
        /// position. If the variable is not in that source, only the rebinding happens.
        /// </summary>
        public void SetCurrentVariable(BaseVariableInfo variableInfo)
        {
            if (variableInfo == null || !_presenter.ContainsVariableById(variableInfo.UniqueId))
            {
                return;
            }

            var source = _presenter.CurrentSource;
            dataGrid.DataSource = source;

            var ind = source.Cast<VariableInfoBaseDecorator>()
                            .ToList()
                            .FindIndex(item => Equals(item.InfoVariable, variableInfo));
            
            if (ind < 0)
            {
                return;
            }

            source.Position = ind;
        }

        /// <summary>
        /// Unlike SetCurrentVariable, this searches the sources of all devices, not only the shown
        /// tab. The default Guid always gives false.
        /// </summary>
        public bool ContainsVariable(Guid variableInfoUId)
        {
            if (variableInfoUId == default(Guid) || !_presenter.ContainsVariableById(variableInfoUId))
            {
                return false;
            }

            return _presenter.Sources.SelectMany(item => item.Value.Cast<VariableInfoBaseDecorator>())
                             .Any(item => Equals(item.InfoVariable.UniqueId, variableInfoUId));
        }

        /// <summary>
        /// Builds new command objects on each call, separate from the command fields. Delete is
        /// enabled only outside the CreateOnly and SelectOnly modes. Duplicate is enabled outside
        /// SelectOnly when the container version allows it.
        /// </summary>
        public NCommand[] GetContextMenuCommands()
        {
            var canAddVariable = _mode != VariablePageMode.CreateOnly &&
                                 _mode != VariablePageMode.SelectOnly;

            var onlySelectMode = _mode != VariablePageMode.SelectOnly;

            var varManager = _presenter.VariablesController;

            var variableReferencesCommand = ManagerVariablesCommandFactory.GetVariableReferencesCommand(SelectedVariableDecorator.InfoVariable, ParentForm,
                                                                                                         _variableReferenceService, canAddVariable);
            var duplicateCommand = ManagerVariablesCommandFactory.GetDuplicateCommand(DuplicateVariable);
            duplicateCommand.Enabled = onlySelectMode && CanDuplicateVariableByContainerSystemVersion();

            var deleteCommand = ManagerVariablesCommandFactory.GetDeleteCommand(_presenter.Document, this, varManager, _variableReferenceService);
            deleteCommand.Enabled = canAddVariable;

            return new[]
            {
                variableReferencesCommand,
                duplicateCommand,
                deleteCommand,
            };
        }

        public string GetTitleOwnerWindow()
        {
            return _mode == VariablePageMode.Default ? Resources.String547 : Resources.String211;
        }

        /// <summary>
        /// EndEdit commits a pending cell edit first, so that its validation marks exist before
        /// HasErrors reads them. A false result keeps the page open.
        /// </summary>
        public bool OnClosing()
        {
            dataGrid.EndEdit();
            return !HasErrors();
        }

        /// <summary>
        /// CommitEdit pushes the edited value into the decorator, which can fire the Changing
        /// handlers that set _incorrectInput. The flag is read only after the commit. A rejected
        /// input ends the edit, resets the flag and returns false.
        /// </summary>
        public bool OnOk()
        {
            dataGrid.CommitEdit(DataGridViewDataErrorContexts.Commit);
            
            if (_incorrectInput)
            {
                dataGrid.EndEdit();
                _incorrectInput = false;
                return false;
            }
            return true;
        }

        /// <summary>
        /// The variable type can be changed only in Default mode.
        /// </summary>
        public bool CanChangeVariableType()
        {
            return _mode == VariablePageMode.Default;
        }

        /// <summary>
        /// The config key is built from the slot number, while PageId uses the interface id.
        /// </summary>
        public VariablesPageConfig GetCurrentPageConfig()
        {
            return _presenter.CreateCurrentPageConfig(dataGrid, nameof(VariablesRemoteDevicePage) + _presenter.SlotNumber);
        }

        public VariablesPageState GetCurrentPageState()
        {
            return _presenter.CreateCurrentPageState(PageId, SelectedVariableDecorator);
        }
        #endregion

        #region Events handlers

        /// <summary>
        /// The columns are built at load time, with the watermark font. The error marks come
        /// afterwards, because they address cells by column name.
        /// </summary>
        private void OnLoad(object sender, EventArgs e)
        {
            _presenter.InitializeColumns(dataGrid, _fontWaterMark);
            ValidateVariableNames();
            MarkInvalidAddress();
        }

        /// <summary>
        /// HasErrors still sees the old device's grid here. On errors, the previous index is
        /// restored with this handler detached, so the restore does not re-enter it, and the grid
        /// stays on the old source.
        /// </summary>
        private void OnSelectedTabChanged(object sender, EventArgs e)
        {
            if (HasErrors())
            {
                tabStrip.SelectedTabChanged -= OnSelectedTabChanged;
                tabStrip.SelectedIndex = _currentStorageIndex;
                tabStrip.SelectedTabChanged += OnSelectedTabChanged;
                return;
            }

            var prevUId = _presenter.SelectedDeviceUniqueId;

            // The accepted index is stored for a later revert. The presenter switches device, and
            // the grid is rebound and repainted before listeners get the previous device id.
            _currentStorageIndex = ((NTabStrip)sender).SelectedIndex;
            _presenter.ChangeSelectedDeviceByTabIndex(_currentStorageIndex);

            dataGrid.DataSource = _presenter.CurrentSource;
            dataGrid.Invalidate();
            OnDeviceChanged?.Invoke(this, new ActionEventArgs<Guid>(prevUId));
        }

        /// <summary>
        /// Header cells (index -1) are skipped. The first column is drawn in the block font, and
        /// other selected cells in bold. In every case the behaviour then styles the cell from the
        /// grid palette.
        /// </summary>
        private void OnCellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0)
            {
                return;
            }

            DataGridViewCell cell = dataGrid.Rows[e.RowIndex].Cells[e.ColumnIndex];

            if (e.ColumnIndex == 0)
            {
                e.CellStyle.Font = _variableFont;
                _dataGridBehavior.OnCellPainting(cell, e.CellStyle, dataGrid.Palette);
            }
            else if (cell.Selected)
            {
                e.CellStyle.Font = _fontSelected;
                _dataGridBehavior.OnCellPainting(cell, e.CellStyle, dataGrid.Palette);
            }
            else
            {
                _dataGridBehavior.OnCellPainting(cell, e.CellStyle, dataGrid.Palette);
            }
        }

        /// <summary>
        /// Handling DataError replaces the grid's default error dialog with a message showing the
        /// innermost exception text.
        /// </summary>
        private void OnDataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            MessageBoxEx.Show(e.Exception.GetBaseException().Message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, this);
        }

        /// <summary>
        /// The behaviour decides whether the cell may be edited; a false result cancels the edit.
        /// Editors in the first column get the variable font.
        /// </summary>
        private void OnCellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            DataGridViewCell cell = dataGrid.Rows[e.RowIndex].Cells[e.ColumnIndex];
            e.Cancel = !_dataGridBehavior.OnCellBeginEdit(cell);
            
            if (e.ColumnIndex == 0)
            {
                cell.Style.Font = _variableFont;
            }
        }
        #endregion

        /// <summary>
        /// Обработка кнопок
        /// - Enter: Переход на страницу Переменные
        /// - Space: Начало редактирования ячейки.
        /// - Delete: Во время редактирования ячейки команда удаления переменной временно отключается,
        /// чтобы клавиша обрабатывалась редактором ячейки.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Enter is consumed only on a named variable that is not being edited, and it raises
            // EnterPressed. In all other cases the key goes on to normal processing.
            if (keyData == Keys.Enter)
            {
                var decorator = (RemoteVariableDecorator)((BindingSource)dataGrid.DataSource).Current;
                if (dataGrid.CurrentRow != null && !string.IsNullOrEmpty(decorator.NameVariable) && !dataGrid.IsCurrentCellInEditMode)
                {
                    EnterPressed?.Invoke(this, EventArgs.Empty);
                    return true;
                }
            }

            if (keyData == Keys.Space && dataGrid.CurrentCell != null && !dataGrid.CurrentCell.IsInEditMode)
            {
                // Space starts editing without selecting the whole cell text. The return value
                // tells whether editing began.
                return dataGrid.BeginEdit(false);
            }

            if (keyData == Keys.Delete && dataGrid.IsCurrentCellInEditMode && _deleteVariableCommand.Enabled)
            {
                // The finally block re-enables delete even if base processing throws.
                try
                {
                    _deleteVariableCommand.Enabled = false;
                    return base.ProcessCmdKey(ref msg, keyData);
                }
                finally
                {
                    _deleteVariableCommand.Enabled = true;
                }
            }
            else
            {
                return base.ProcessCmdKey(ref msg, keyData);
            }
        }

        /// <summary>
        /// The presenter's list of variables with duplicate names is read once. Each row's name
        /// cell gets the already-used message when its variable is in that list, and is cleared
        /// otherwise.
        /// </summary>
        private void ValidateVariableNames()
        {
            var nonUniqueNamesVariables = _presenter.GetVariablesWithNonUniqueNames().ToList();

            foreach (DataGridViewRow row in dataGrid.Rows.Cast<DataGridViewRow>())
            {
                RemoteVariableDecorator data = (RemoteVariableDecorator)row.DataBoundItem;
                row.Cells[MVP.BaseViewModel.GetPropertyName(() => data.NameVariable)].ErrorText =
                    nonUniqueNamesVariables.IndexOf(data.InfoVariable) >= 0
                    ? Resources.NameVariableIsAlreadyUsed
                    : string.Empty;
            }
        }

        /// <summary>
        /// The filter is applied to the source of every device, not only the shown tab. Each
        /// decorator's filtration state is cleared before the presenter filters the list with the
        /// current text. Selection is cleared when any source exists.
        /// </summary>
        private void OnFilterTextChanged()
        {
            var modesValueCollection = _presenter.Sources.Values;

            foreach (var item in modesValueCollection.Select(s => s.DataSource).OfType<SourceList<RemoteVariableDecorator>>())
            {
                foreach (var decorator in item)
                {
                    decorator.ClearFiltrationProperties();
                }
                _presenter.FilteredVariablesByString(_dataGridBehavior, item, _filter);
            }

            if (modesValueCollection.Any())
            {
                dataGrid.ClearSelection();
            }
        }

        /// <summary>
        /// A failed copy gives Guid.Empty and false.
        /// </summary>
        bool IVariablesTablePage.TryCopyVariable(Guid sourceVariableInfoUId, out Guid copyVariableId)
        {
            Guid? id = CopyVariable(sourceVariableInfoUId);
            copyVariableId = !id.HasValue ? Guid.Empty : id.Value;
            return copyVariableId != Guid.Empty;
        }

        /// <summary>
        /// Returns null when the id is not on the current tab or the presenter refuses the copy.
        /// The copy is taken from the row with that id and goes right after the current
        /// position.
        /// </summary>
        private Guid? CopyVariable(Guid sourceUniqueId)
        {
            // SingleOrDefault relies on unique ids within the shown source, and throws if two rows
            // share one.
            var variableInfo = ((BindingSource)dataGrid.DataSource).Cast<VariableInfoBaseDecorator>()
                                                                   .SingleOrDefault(t => t.InfoVariable.UniqueId == sourceUniqueId);

            if (variableInfo == null || !_presenter.TryCopyVariable(variableInfo, tabStrip.SelectedIndex, out var copy))
            {
                return null;
            }

            // The copy is registered with the controller before it gets a decorator. It is
            // inserted right after the current item: for example, with Position 2 it goes to index
            // 3. Then its name length and uniqueness are checked.
            AddNewVariable(copy);

            var copyDecorator = CreateVariableDecorator(copy);
            var source = (BindingSource)dataGrid.DataSource;
            source.Insert(source.Position + 1, copyDecorator);

            _presenter.ValidateVariableNameLength(copy);
            ValidateVariableNames();

            return copy.UniqueId;
        }

        /// <summary>
        /// Copies the currently selected variable through the same path as TryCopyVariable.
        /// </summary>
        private void DuplicateVariable()
        {
           CopyVariable(((RemoteNetworkVariableInfo)SelectedVariableDecorator.InfoVariable).UniqueId);
        }

        /// <summary>
        /// Null until SetFilter or ClearFilter is first called; callers test it with IsNullOrEmpty.
        /// </summary>
        public string Filter => _filter;

        public void SetFilter(string filter)
        {
            _filter = filter;
            OnFilterTextChanged();
        }

        /// <summary>
        /// Besides dropping the filter, this rechecks names, because rows hidden by the filter come
        /// back and need their marks.
        /// </summary>
        public void ClearFilter()
        {
            _filter = string.Empty;
            OnFilterTextChanged();
            ValidateVariableNames();
        }

        /// <summary>
        /// A new list on each get, always with the same five page-level commands in a fixed order.
        /// </summary>
        public IEnumerable<NCommand> VariablesCommands => new List<NCommand>
        {
            _addVariableCommand,
            _duplicateVariableCommand,
            _deleteVariableCommand,
            _saveToFileCommand, 
            _loadFromFileCommand
        };

        /// <summary>
        /// Enables commands by page mode and selection. Add is enabled in every mode except
        /// SelectOnly; delete and duplicate also need a selected, non-empty variable.
        /// </summary>
        public void UpdateCommandsStatus(CommandCollection collection)
        {
            // Commands are matched by Equals against the page's own fields, and unknown commands
            // are left unchanged. Delete is also off in Default mode, and duplicate also needs a
            // container version below 2 and a mode other than Default.
            foreach (NCommand cmd in collection)
            {
                if (cmd.Equals(_addVariableCommand))
                {
                    cmd.Enabled = _mode != VariablePageMode.SelectOnly;
                }
                else if (cmd.Equals(_deleteVariableCommand))
                {
                    cmd.Enabled = _mode != VariablePageMode.CreateOnly && _mode != VariablePageMode.Default
                                && dataGrid.SelectedRows.Count >= 1 && !SelectedVariableDecorator.InfoVariable.IsEmpty;
                }
                else if (cmd.Equals(_duplicateVariableCommand))
                {
                    cmd.Enabled = IsBooleanModbusFunctionsSupported() && dataGrid.SelectedRows.Count >= 1 && !SelectedVariableDecorator.InfoVariable.IsEmpty
                                  && _mode != VariablePageMode.Default;
                }
            }
        }

        /// <summary>
        /// Container versions 0 and 1 count as supporting the functions; 2 and above do not.
        /// </summary>
        internal bool IsBooleanModbusFunctionsSupported()
        {
            return _presenter.Document.DeviceDescription.DeviceFamily.VersionContainers < 2;
        }

        /// <summary>
        /// Versions 0 and 1 allow duplication and 2 forbids it. Any other value throws
        /// NotSupportedException, so the context menu cannot be built for such a family.
        /// </summary>
        private bool CanDuplicateVariableByContainerSystemVersion()
        {
            switch (_presenter.Document.DeviceDescription.DeviceFamily.VersionContainers)
            {
                case 0:
                case 1:
                    return true;
                case 2:
                    return false;
                default: throw new NotSupportedException();
            }
        }

        #region Variables

        private readonly VariablesRemoteDevicePresenter _presenter;
        private readonly Font _fontSelected;
        private readonly Font _variableFont;
        private readonly DataGridBaseBehavior _dataGridBehavior;
        private readonly IVariableReferenceService _variableReferenceService;
        private readonly VariablePageMode _mode;
        /// <summary>
        /// Index of the last tab that was switched to successfully. OnSelectedTabChanged restores
        /// it when a switch is refused.
        /// </summary>
        private int _currentStorageIndex;
        private readonly Font _fontWaterMark;
        /// <summary>
        /// Set by the bit and register Changing handlers when a value is rejected. OnOk reads it
        /// and resets it.
        /// </summary>
        private bool _incorrectInput;
        private readonly NCommand _addVariableCommand;
        private readonly NCommand _duplicateVariableCommand;
        private readonly NCommand _deleteVariableCommand;
        private readonly NCommand _saveToFileCommand;
        private readonly NCommand _loadFromFileCommand;
        private string _filter;

        #endregion

        #region Designer

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">
        /// True if managed resources should be disposed; otherwise, false.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // Disposing components also releases the per-device binding sources that InitSources
            // created with it as owner.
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
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle3 = new DataGridViewCellStyle();
            this.panel1 = new System.Windows.Forms.Panel();
            this.dataGrid = new Jalmenex.ExternalInterfaces.NDataGridViewDragDrop();
            this.tabStrip = new Nevron.UI.WinForm.Controls.NTabStrip();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.dataGrid);
            this.panel1.Controls.Add(this.tabStrip);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Padding = new System.Windows.Forms.Padding(5, 10, 5, 0);
            this.panel1.Size = new System.Drawing.Size(562, 352);
            this.panel1.TabIndex = 0;
            // 
            // dataGrid
            // 
            this.dataGrid.AllowUserToDeleteRows = false;
            this.dataGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGrid.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.dataGrid.BackgroundColor = System.Drawing.Color.FromArgb(((int)(((byte)(225)))), ((int)(((byte)(225)))), ((int)(((byte)(225)))));
            this.dataGrid.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGrid.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGrid.GridColor = System.Drawing.Color.FromArgb(((int)(((byte)(180)))), ((int)(((byte)(180)))), ((int)(((byte)(180)))));
            this.dataGrid.Location = new System.Drawing.Point(5, 30);
            this.dataGrid.MultiSelect = false;
            this.dataGrid.Name = "dataGrid";
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGrid.RowHeadersDefaultCellStyle = dataGridViewCellStyle2;
            this.dataGrid.RowHeadersVisible = false;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.dataGrid.RowsDefaultCellStyle = dataGridViewCellStyle3;
            this.dataGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dataGrid.Size = new System.Drawing.Size(552, 322);
            this.dataGrid.TabIndex = 0;
            this.dataGrid.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.OnCellBeginEdit);
            this.dataGrid.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.OnCellPainting);
            this.dataGrid.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.OnDataError);
            // 
            // tabStrip
            // 
            this.tabStrip.Cursor = System.Windows.Forms.Cursors.Default;
            this.tabStrip.Dock = System.Windows.Forms.DockStyle.Top;
            this.tabStrip.HasArrows = true;
            this.tabStrip.Location = new System.Drawing.Point(5, 10);
            this.tabStrip.Margin = new System.Windows.Forms.Padding(0);
            this.tabStrip.Name = "tabStrip";
            this.tabStrip.Selectable = true;
            this.tabStrip.SelectedIndex = -1;
            this.tabStrip.Size = new System.Drawing.Size(552, 20);
            this.tabStrip.TabIndex = 1;
            this.tabStrip.Text = "nTabStrip1";
            this.tabStrip.Transparent = true;
            // 
            // VariablesRemoteDevicePage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "VariablesRemoteDevicePage";
            this.Size = new System.Drawing.Size(562, 352);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panel1;
        /// <summary>
        /// Drag-drop grid whose payload function is set in the constructor. Its DataSource is
        /// swapped whenever the tab or the current variable changes.
        /// </summary>
        private Jalmenex.ExternalInterfaces.NDataGridViewDragDrop dataGrid;
        private Nevron.UI.WinForm.Controls.NTabStrip tabStrip;
        
        #endregion
    }
}
