/*
 * Shows, edits and checks the network variables of one RS-485 device in a drawing document for the
 * variables table page. The grid rows are decorators over the document's variables whose group
 * name matches the device. New and duplicated variables get the next free Modbus register and bit,
 * worked out from the device's current variables and the given storages. They are then added
 * through the DocumentVariablesController and announced as domain events. The device family's
 * container version, read once at construction, sets the page title, the retain default for new
 * variables and how CSV import is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DomainTemplates;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ExternalInterfaces.Validators;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.BoundaryDataObjects;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.ApplicationLayer.ProjectSession;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.DomainLayer.Behaviors;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.Helper;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable
{
    internal sealed class VariablesNetworkPresenter : VariablesFilterablePresenter
    {
        private readonly GetFreeModbusAddressService _getFreeModbusAddressService;
        private readonly VariableParameterPathProvider _variableParameterPathProvider;
        private readonly IExportVariablesToCsvService<NetworkVariableInfo> _exportVariablesToCsv;
        private readonly IMappingParameterRepository _mappingParameterRepository;
        /// <summary>
        /// Read once from the device family. Below 2 the title names a slot, and exactly 2 turns
        /// off retain for new variables.
        /// </summary>
        private readonly int _containerVersion;
        private readonly ImportVariablesFromCsvFileService<NetworkVariableInfo> _importVariablesFromCsvFileService;
        private readonly ISaveToFileService _saveFileService;

        public VariablesNetworkPresenter(IRs485DeviceInfo deviceInfo, DrawingDocument document, DocumentVariablesController variablesController, VariablesPageConfig pageConfig, ISaveToFileService saveFileService, IExportVariablesToCsvService<NetworkVariableInfo> variableInfoToPersistencyService, IMappingParameterRepository mappingParameterRepository, VariableParameterPathProvider variableParameterPathProvider, IImportNetworkVariablesFromCsvFileServiceFactory importVariablesFromCsvFileServiceFactory, ITruncateNameToMaxLengthService truncateNameToMaxLengthService)
            : base(document, pageConfig, truncateNameToMaxLengthService)
        {
            DeviceInfo = deviceInfo ?? throw new ArgumentNullException(nameof(deviceInfo));
            VariablesController = variablesController ?? throw new ArgumentNullException(nameof(variablesController));
            _saveFileService = saveFileService;
            _exportVariablesToCsv = variableInfoToPersistencyService ?? throw new ArgumentNullException(nameof(variableInfoToPersistencyService));
            _mappingParameterRepository = mappingParameterRepository ?? throw new ArgumentNullException(nameof(mappingParameterRepository));
            _variableParameterPathProvider = variableParameterPathProvider;
            _getFreeModbusAddressService = new GetFreeModbusAddressService();
            _containerVersion = document.DeviceDescription.DeviceFamily.VersionContainers;

            // The slot shown is one-based, so a device whose GetSlotNumber returns 0 is titled
            // with slot 1. Version 2 and above show the slave label and no slot.
            PageTitle = _containerVersion < 2
                ? $"{Properties.Resources.NetworkVariables}, {Properties.Resources.Slot} {SlotNumber + 1}"
                : Properties.Resources.NetworkVariables + ", " + Properties.Resources.Slave;
            // The import service is built for this device, mapping repository and container
            // version, so imported rows land on the same device that this page shows.
            _importVariablesFromCsvFileService = (importVariablesFromCsvFileServiceFactory ?? throw new ArgumentNullException(nameof(importVariablesFromCsvFileServiceFactory))).Create(DeviceInfo, _mappingParameterRepository, _containerVersion);
        }

        internal IRs485DeviceInfo DeviceInfo { get; }

        /// <summary>
        /// Read from DeviceInfo on each access instead of being cached.
        /// </summary>
        internal int SlotNumber => DeviceInfo.GetSlotNumber();

        public string PageTitle { get; }

        internal DocumentVariablesController VariablesController { get; }

        public bool Editable { get; set; }

        /// <summary>
        /// Turns the device's RS-485 variables into NetworkVariableData and asks the service for a
        /// register and bit used by neither them nor the given storages. A false result means the
        /// address range is used up, and callers then throw instead of reading register and bit.
        /// </summary>
        internal bool GetFreeModbusAddress(IEnumerable<StorageDescription> storages, VariableType variableType, out uint register, out uint bit)
        {
            var variables = DeviceInfo.GetDeviceVariables()
                .OfType<IRs485VariableInfo>()
                .Select(NetworkVariableData.FromRs485Variable);

            return _getFreeModbusAddressService.GetForSelfDevice(variableType, variables, storages, out register, out bit);
        }

        internal SourceList<NetworkVariableDecorator> GetSourceDecorators(IVariableReferenceService variableReferenceService, IWin32Window owner)
        {
            // Only variables of this device's group are wrapped, and each decorator gets the same
            // reference service and owner window.
            return new SourceList<NetworkVariableDecorator>(SelectVariables().Select(item => new NetworkVariableDecorator(item, variableReferenceService, owner)));
        }

        public DataGridViewColumn GetTypeVariableColumn()
        {
            var deviceDescription = _document.DeviceDescription;
            // Float types marked with BrowsableFloatAttribute are listed only when the device can
            // do floats, and Unknown and String are never offered. Programmatic sort mode leaves
            // header-click sorting to code.
            return new DataGridViewComboBoxColumn
            {
                FlatStyle = FlatStyle.Flat,
                Width = 90,
                HeaderText = Properties.Resources.VariableType,
                DataSource = new List<ComboBoxItem>(ComboBoxItem.GetItems<VariableType>(
                    info => !Attribute.IsDefined(info, typeof(BrowsableFloatAttribute)) || deviceDescription.CanFloat,
                    variableType => variableType != VariableType.Unknown && variableType != VariableType.String)),
                ValueMember = "Value",
                DisplayMember = "Name",
                DataPropertyName = "TypeVariable",
                SortMode = DataGridViewColumnSortMode.Programmatic
            };
        }

        public DataGridViewCheckBoxColumn GetIsRetainVariableColumn()
        {
            return new DataGridViewCheckBoxColumn
            {
                HeaderText = Resources.String346,
                DataPropertyName = "IsRetain",
                SortMode = DataGridViewColumnSortMode.Programmatic
            };
        }

        internal void ValidateVariableNames(DataGridViewRowCollection rows)
        {
            // Duplicates are found across every variable in the document, not just this page, so a
            // name used by another device's variable is also flagged.
            var duplicates = NameVariableUniquenessService.Instance.Check(_document.ManagerInfoVariables.GetVariables()).ToList();
            foreach (var row in rows.Cast<DataGridViewRow>())
            {
                var data = (NetworkVariableDecorator)row.DataBoundItem;
                // A row gets the error only when its variable is in the duplicate list, and every
                // other row is cleared, so stale errors go away after a rename.
                row.Cells[MVP.BaseViewModel.GetPropertyName(() => data.NameVariable)].ErrorText = duplicates.IndexOf(data.InfoVariable) >= 0
                    ? Resources.NameVariableIsAlreadyUsed
                    : string.Empty;
            }
        }

        /// <summary>
        /// Builds a variable with a free address but does not add it to the document. AddVariable
        /// does that. When no address is free it throws ModbusRegisterOutOfRangeException.
        /// </summary>
        internal NetworkVariableInfo CreateVariable(string name, VariableType variableType, IEnumerable<StorageDescription> storageDescriptions)
        {
            if (!GetFreeModbusAddress(storageDescriptions, variableType, out var register, out var bit))
            {
                throw new ModbusRegisterOutOfRangeException(Jalmenex.ExternalInterfaces.Properties.Resources.AddressRangeExhaused);
            }

            var variable = DeviceInfo.CreateVariableModel(variableType);
            variable.Name = name;
            variable.Register = register;
            variable.Bit = bit;

            // Retain is on for every container version except exactly 2, so versions 1 and 3 give
            // a retained variable. The model's VariableId is set to the descriptor's UniqueId so
            // both share one id.
            var info = new NetworkVariableInfo(variable, _document.UniqueId) { IsRetain = _containerVersion != 2 };
            variable.VariableId = info.UniqueId;
            return info;
        }

        internal NetworkVariableInfo DuplicateVariable(
            NetworkVariableInfo variable,
            IEnumerable<StorageDescription> storageDescriptions,
            DataGridViewRowCollection rowCollection,
            BaseValidator<IRs485VariableInfo> validator)
        {
            if (!GetFreeModbusAddress(storageDescriptions, variable.TypeVariable, out var register, out var bit))
            {
                throw new ArgumentOutOfRangeException(Jalmenex.ExternalInterfaces.Properties.Resources.AddressRangeExhaused);
            }

            // The clone gets a fresh id and then a new name, address and bit, so it never collides
            // with its source.
            var newVariable = (NetworkVariableInfo)variable.CloneWithNewId();
            // A null name counts as empty before the next indexed name is picked.
            newVariable.NameVariable = GetNextIndexedVariableName(newVariable.NameVariable ?? "");
            newVariable.VariableModel.Register = register;
            newVariable.VariableModel.Bit = bit;
            // The document is marked modified only after the copy is added, and the name length is
            // then checked against the limit.
            VariablesController.AddVariableModelFromDescriptor(newVariable);
            _document.IsModified = true;
            ValidateVariableNameLength(newVariable);
            // The event carries both the new id and the source id, so listeners can copy data tied
            // to the original.
            DomainEvents.RaiseWithDeferredCreation(() => new NetworkVariableDuplicatedEvent(newVariable.UniqueId, variable.UniqueId));
            return newVariable;
        }

        internal void AddVariable(
            BaseVariableInfo variable,
            DataGridViewRowCollection rowCollection,
            BaseValidator<IRs485VariableInfo> validator)
        {
            // Adding, marking the document modified and revalidating every row happen before the
            // events, so listeners see an up-to-date table.
            VariablesController.AddVariableModelFromDescriptor(variable as INetworkVariableInfo);
            _document.IsModified = true;
            ValidateVariableTable(rowCollection, validator);

            var variableTypeService = new DetermineVariableTypeService();
            // Discrete variables start with a single default enum value for their mapping
            // parameter, and every other type starts with an empty list.
            var enumValues = variableTypeService.DetermineByNetworkVariable(variable as NetworkVariableInfo) == VariableType.Discrete
                ? new List<string> { Resources.DefaultMappingParameterEnumValue }
                : Enumerable.Empty<string>();

            var mappingParameter = new MappingParameter(variable.NameVariable, variable.TypeVariable, null, null)
            {
                EnumValues = enumValues.ToList(),
                Path = _variableParameterPathProvider.GetParameterPath(variable.UniqueId),
            };

            // Added is raised before selected, so the mapping parameter exists by the time the new
            // variable is selected.
            DomainEvents.RaiseWithDeferredCreation(() => new NetworkVariableAddedEvent(variable.UniqueId, mappingParameter));
            DomainEvents.RaiseWithDeferredCreation(() => new NetworkVariableSelectedEvent(variable.UniqueId));
        }

        internal void ValidateVariableTable(
            DataGridViewRowCollection rowCollection,
            BaseValidator<IRs485VariableInfo> validator)
        {
            // Names are checked first and then addresses, and each step resets only its own
            // column's errors.
            ValidateVariableNames(rowCollection);
            MarkInvalidAddress(rowCollection, validator);
        }

        internal void MarkInvalidAddress(
            DataGridViewRowCollection rowCollection,
            BaseValidator<IRs485VariableInfo> validator)
        {
            foreach (var row in rowCollection.Cast<DataGridViewRow>())
            {
                if (row.DataBoundItem is NetworkVariableDecorator decorator)
                {
                    // The cell's error is cleared first, so a row that now passes shows no old
                    // message.
                    var cell = row.Cells[MVP.BaseViewModel.GetPropertyName(() => decorator.AddressRegisterString)];
                    cell.ErrorText = string.Empty;

                    // Rows with an empty name are skipped and keep a cleared address cell.
                    if (!string.IsNullOrEmpty(decorator.NameVariable))
                    {
                        var variable = ((NetworkVariableInfo)decorator.InfoVariable).VariableModel as IRs485VariableInfo;
                        var register = variable.Register;

                        // Bit is only checked when the register is valid. A bad register shows a
                        // fixed message, and a bad bit shows whatever message the validator passes
                        // to the callback.
                        if (!validator.IsValid(register, variable, new Rs485Request(Rs485ValidatingParameter.Register)))
                        {
                            cell.ErrorText = Jalmenex.ExternalInterfaces.Properties.Resources.VariableAddressError;
                        }
                        else
                        {
                            validator.IsValid(register, variable, new Rs485Request(Rs485ValidatingParameter.Bit), message => cell.ErrorText = message);
                        }
                    }
                }
            }
        }

        internal override void SaveVariablesToFile()
        {
            // The file name joins the document name and page title with an underscore, and only
            // this device's variables are exported.
            _exportVariablesToCsv.ExportToFile(SelectVariables(), _document.ManagerInfoVariables.Catalog, this._document.Name + "_" + this.PageTitle, this._saveFileService);
        }
        
        internal override bool LoadVariablesFromFile(string fileName)
        {
            return _importVariablesFromCsvFileService.TryImportFromCsvFile(Document, fileName);
        }

        private IEnumerable<NetworkVariableInfo> SelectVariables()
        {
            return _document
                .GetVariableDescriptors().OfType<NetworkVariableInfo>()
                .Where(v => string.Equals(DeviceInfo.GetGroupName(), v.GroupName, StringComparison.Ordinal));
        }
    }
}
