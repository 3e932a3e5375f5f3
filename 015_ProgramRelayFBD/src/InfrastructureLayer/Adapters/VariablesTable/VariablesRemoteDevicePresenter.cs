/*
 * Base for presenters that list the variables of remote Modbus devices on the master side, one
 * grid tab per device. Each device's rows live in a BindingSource stored in Sources under the
 * device's unique id. CurrentSource and the selected-device properties read SelectedDevice, which
 * derived classes set, for example from a tab index. Derived classes supply device listing,
 * variable creation and copying, parameter validation, function defaults and address assignment.
 * This base supplies the shared type and read/write function combo columns. File import and export
 * do nothing here.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ExternalInterfaces.Validators;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.ApplicationLayer.ProjectSession;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.DomainLayer.Specifications;
using ProgramRelayFBD.Helper;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable
{
    internal abstract class VariablesRemoteDevicePresenter : VariablesFilterablePresenter
    {
        /// <summary>
        /// Null until a derived class picks a device, and the properties that use it throw until
        /// then.
        /// </summary>
        protected IModbusDevice SelectedDevice { get; set; }

        protected VariablesRemoteDevicePresenter(int slotNumber, DocumentVariablesController variablesController,
            DrawingDocument document, VariablesPageConfig pageConfig, ITruncateNameToMaxLengthService truncateNameToMaxLengthService)
            : base(document, pageConfig, truncateNameToMaxLengthService)
        {
            SlotNumber = slotNumber;
            VariablesController = variablesController;
            // Same rule as the slave page: below container version 2 the title names the one-based
            // slot, otherwise it uses the master label.
            PageTitle = document.DeviceDescription.DeviceFamily.VersionContainers < 2
                ? $"{Properties.Resources.NetworkVariables}, {Properties.Resources.Slot} {SlotNumber + 1}"
                : Properties.Resources.NetworkVariables + ", " + Properties.Resources.Master;
            // Empty at construction, so derived classes must add a source for a device before it
            // is selected.
            Sources = new Dictionary<Guid, BindingSource>();
        }

        public Dictionary<Guid, BindingSource> Sources { get; }

        /// <summary>
        /// Throws KeyNotFoundException when the selected device's id has no entry in Sources.
        /// </summary>
        public BindingSource CurrentSource => Sources[SelectedDevice.UniqueId];

        public string PageTitle { get; }

        public int SlotNumber { get; }

        public Guid InterfaceId
        {
            get
            {
                // Interface ids only exist for container-version-1 documents, and Guid.Empty is
                // returned for every other kind.
                if (!new DeviceContainerVer1Specification().IsSatisfied(_document?.DeviceDescription))
                {
                    return Guid.Empty;
                }

                // A missing selected device or interface model also gives Guid.Empty instead of
                // throwing.
                return SelectedDevice?.GetInterfaceModel()?.UniqueId ?? Guid.Empty;
            }
        }

        public string SelectedDeviceName => SelectedDevice.Name;

        public Guid SelectedDeviceUniqueId => SelectedDevice.UniqueId;

        public DocumentVariablesController VariablesController { get; }

        public IEnumerable<BaseVariableInfo> GetVariables(System.Func<BaseVariableInfo, bool> filter = null)
        {
            // A null filter is passed straight to the document's variable manager.
            return _document.ManagerInfoVariables.GetVariables(filter);
        }

        public abstract IEnumerable<(string DeviceName, object DeviceModel)> GetDeviceTabData();

        public abstract IEnumerable<Guid> GetDeviceUniqueIds();

        public abstract bool IsDeviceOwnerOfVariable(Guid deviceUniqueId, Guid variableId);

        public abstract bool TryCreateVariable(VariableType variableType, int tabIndex, out RemoteNetworkVariableInfo variableInfo, string name = null);

        public abstract bool TryCopyVariable(VariableInfoBaseDecorator selectedVariableDecorator, int tabIndex, out RemoteNetworkVariableInfo variableCopy);

        public abstract int GetTabIndexByVariableId(Guid variableId);

        public abstract bool ContainsVariableById(Guid variableId);

        public abstract void ChangeSelectedDeviceByTabIndex(int tabIndex);

        public abstract IEnumerable<BaseVariableInfo> GetVariablesWithNonUniqueNames();

        protected DataGridViewColumn GetTypeVariableColumn()
        {
            var typeColumn = new DataGridViewComboBoxColumn
            {
                FlatStyle = FlatStyle.Flat,
                Width = 90,
                HeaderText = Properties.Resources.VariableType
            };

            // Only Unknown, Integer and Counter are offered, each paired with its display string
            // from the relay library's resources.
            var values = new Dictionary<VariableType, string>
            {
                { VariableType.Unknown, Jalmenex.ProgrammableRelay.Properties.Resources.String3 },
                { VariableType.Integer, Jalmenex.ProgrammableRelay.Properties.Resources.String4 },
                { VariableType.Counter, Jalmenex.ProgrammableRelay.Properties.Resources.String5 }
            };
            // Each pair becomes a ComboBoxItem whose Value is bound to the TypeVariable property
            // of the row.
            typeColumn.DataSource = new List<ComboBoxItem>(values.Select(t => new ComboBoxItem
            {
                Name = t.Value,
                Value = t.Key
            }));
            typeColumn.ValueMember = "Value";
            typeColumn.DisplayMember = "Name";
            typeColumn.DataPropertyName = "TypeVariable";

            return typeColumn;
        }

        /// <summary>
        /// Each dictionary entry becomes a combo item showing its text and storing the enum key.
        /// The column Name lets cells be looked up as ReadFunction.
        /// </summary>
        protected static DataGridViewColumn GetReadFunctionColumn(IReadOnlyDictionary<Rs485ReadFunction, string> readFunctions)
        {
            return new DataGridViewComboBoxColumn
            {
                FlatStyle = FlatStyle.Flat,
                Width = 90,
                HeaderText = Jalmenex.ExternalInterfaces.Properties.Resources.ReadFunc,
                DataSource = new List<ComboBoxItem>(readFunctions.Select(function => new ComboBoxItem
                {
                    Name = function.Value,
                    Value = function.Key
                })),
                Name = "ReadFunction",
                ValueMember = "Value",
                DisplayMember = "Name",
                DataPropertyName = "ReadFunction"
            };
        }

        /// <summary>
        /// Same shape as the read column, with cells found under the name WriteFunction and bound
        /// to WriteFunction.
        /// </summary>
        protected static DataGridViewColumn GetWriteFunctionColumn(IReadOnlyDictionary<Rs485WriteFunction, string> writeFunctions)
        {
            return new DataGridViewComboBoxColumn
            {
                FlatStyle = FlatStyle.Flat,
                Width = 90,
                HeaderText = Jalmenex.ExternalInterfaces.Properties.Resources.WriteFunc,
                DataSource = new List<ComboBoxItem>(writeFunctions.Select(function => new ComboBoxItem
                {
                    Name = function.Value,
                    Value = function.Key
                })),
                Name = "WriteFunction",
                ValueMember = "Value",
                DisplayMember = "Name",
                DataPropertyName = "WriteFunction"
            };
        }

        public abstract void InitializeColumns(DataGridView dataGrid, Font watermarkFont);

        public abstract void SetDefaultReadFunction(RemoteVariableDecorator decorator);

        public abstract void SetDefaultWriteFunction(RemoteVariableDecorator decorator);

        public abstract bool ValidateParameter(
            object newValue,
            RemoteVariableDecorator variableDecorator,
            Rs485ValidatingParameter parameter,
            Action<string> errorCallback = null);

        public abstract void HandleWriteFunctionChanged(RemoteVariableDecorator variableDecorator);

        public abstract void HandleReadFunctionChanged(RemoteVariableDecorator variableDecorator);

        public abstract void SetNextFreeVariableAddress(int tabIndex, RemoteVariableDecorator decorator);

        /// <summary>
        /// Returns false without opening the file.
        /// </summary>
        internal override bool LoadVariablesFromFile(string fileName)
        {
            return false;
        }
        /// <summary>
        /// Writes nothing.
        /// </summary>
        internal override void SaveVariablesToFile()
        {
        }
    }
}
