/*
 * Presents one LoRa device model: three polling fields, the connection status variable and a table
 * of rows, each row a copy of one model variable's data. Commands go through application services
 * that change the model. Only on success is the row collection updated to match, and then every
 * row is revalidated. Validation asks the device-wide service for invalid variable ids and flags
 * the matching rows. HasError combines those flags with the field warnings, and UpdateByModel
 * rebuilds the whole view from the model.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using System.Text.RegularExpressions;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.InterfaceLora.Application;
using Jalmenex.InterfaceLora.Application.BoundaryObjects;
using Jalmenex.InterfaceLora.Application.Commands;
using Jalmenex.InterfaceLora.Domain;
using Jalmenex.InterfaceLora.Infrastructure.Adapters.Validation;
using Jalmenex.InterfaceLora.Infrastructure.Adapters.ViewModels;
using Jalmenex.InterfaceLora.Properties;
using Jalmenex.ProgrammableRelay;
using Resources_ProgrammableRelay = Jalmenex.ProgrammableRelay.Properties.Resources;

namespace Jalmenex.InterfaceLora.Infrastructure.Adapters.Presenters
{
    /// <summary>
    /// Content of the device node: the polling parameters, the connection status variable and the
    /// variable list with its commands. The selected row is edited by <see cref="VariableEditor"/>.
    /// Rows whose registers are out of the buffer or overlap are marked invalid.
    /// </summary>
    internal sealed class LoraDevicePresenter : ObservableObject, INodeContainerContentPresenter
    {
        private const char Colon = ':';
        private readonly LoraDeviceModel _deviceModel;
        private readonly AddNewVariableService _addNewVariableService;
        private readonly DeleteVariableService _deleteVariableService;
        private readonly ReplicateVariableService _replicateVariableService;
        private readonly ChangeVariableService _changeVariableService;
        private readonly ValidateDeviceVariablesService _validateDeviceVariablesService;
        private readonly IReadOnlyList<ValidatedParameterViewModel> _parameters;

        public LoraDevicePresenter(LoraDeviceModel deviceModel, IModuleInterfaceHost host,
            IShowReplicateFormService showReplicateFormService)
        {
            _deviceModel = deviceModel;
            // Adding and replicating get the same address pool instance. Those two and mode
            // changes also get the same name generator instance.
            var registerAddressPool = new RegisterAddressPool();
            var variableNameGenerator = new VariableNameGenerator();
            _addNewVariableService = new AddNewVariableService(deviceModel, registerAddressPool, variableNameGenerator, host);
            _deleteVariableService = new DeleteVariableService(deviceModel, host);
            _replicateVariableService = new ReplicateVariableService(deviceModel, registerAddressPool,
                variableNameGenerator, host, showReplicateFormService);
            _changeVariableService = new ChangeVariableService(deviceModel, host);
            _validateDeviceVariablesService = new ValidateDeviceVariablesService();

            VariableEditor = new VariablePresenter(deviceModel,
                new ChangeVariableModeService(deviceModel, variableNameGenerator),
                new ChangeVariableTypeService(deviceModel, host),
                _changeVariableService);
            // Any edit in the editor that touches a register revalidates all rows, because one
            // variable's range can make another one overlap.
            VariableEditor.VariableRegisterWasAffected += ValidateVariables;

            // The filter matches any run of non-digits, so typed text containing a letter or sign
            // is refused.
            var numberFilter = new Regex("[^0-9]+");
            // Writes to the model only after the validator accepts the text, so uint.Parse sees
            // only values that passed validation.
            PollingTime = new(string.Empty, Resources.PollingTime + Colon, new UshortValueValidator(),
                value => _deviceModel.PollingTime = uint.Parse(value, CultureInfo.InvariantCulture), numberFilter);
            Timeout = new(string.Empty, Resources.Timeout + Colon, new UshortValueValidator(),
                value => _deviceModel.Timeout = uint.Parse(value, CultureInfo.InvariantCulture), numberFilter);
            // Attempts are limited to 0 through byte.MaxValue, that is 0 to 255.
            Attempts = new(string.Empty, Resources.TryCount + Colon, new UintValueValidator(0, byte.MaxValue),
                value => _deviceModel.Attempts = uint.Parse(value, CultureInfo.InvariantCulture), numberFilter);
            // These three fields are the ones HasError checks for warnings.
            _parameters = [PollingTime, Timeout, Attempts];

            Variables = new ObservableCollection<VariableViewModel>();
            AddVariableCommand = new RelayCommand(AddVariable);
            DeleteVariableCommand = new RelayCommand(DeleteVariable);
            ReplicateVariableCommand = new RelayCommand(ReplicateVariable);
            ChangeStatusVariableCommand = new RelayCommand(ChangeStatusVariable);

            // Setting each field's Value here runs its validator and, when it is valid, writes the
            // same number back to the model.
            UpdateByModel();
        }

        public ObservableCollection<VariableViewModel> Variables { get; }

        public VariablePresenter VariableEditor { get; }

        public ValidatedParameterViewModel PollingTime { get; }

        public ValidatedParameterViewModel Timeout { get; }

        public ValidatedParameterViewModel Attempts { get; }

        /// <summary>
        /// A device without a status variable shows the placeholder text instead of a name.
        /// </summary>
        public string StatusVariableName => _deviceModel.StatusVariable?.NameVariable ?? Resources.NotSelectedVariableName;

        public string StatusVariableDescription => $"{Resources.ConnectionStatus}{Colon}";

        public string CreateVariableDescription => Resources.CreateVariable;

        public string DeleteVariableDescription => Resources.DeleteVariable;

        public string ReplicateVariableDescription => Resources.ReplicateVariable;

        public RelayCommand AddVariableCommand { get; }

        public RelayCommand DeleteVariableCommand { get; }

        public RelayCommand ReplicateVariableCommand { get; }

        public RelayCommand ChangeStatusVariableCommand { get; }

        /// <summary>
        /// True if any field shows a warning or any row is marked invalid.
        /// </summary>
        public bool HasError => _parameters.Any(item => item.IsWarningVisible) || Variables.Any(item => !item.IsValid);

        public void UpdateByModel()
        {
            PollingTime.Value = _deviceModel.PollingTime.ToString(CultureInfo.InvariantCulture);
            Timeout.Value = _deviceModel.Timeout.ToString(CultureInfo.InvariantCulture);
            Attempts.Value = _deviceModel.Attempts.ToString(CultureInfo.InvariantCulture);

            // Rebuilds the rows from scratch, so the table always mirrors the model's current
            // variable list and order.
            Variables.Clear();
            foreach (var variable in _deviceModel.Variables)
            {
                Variables.Add(CreateRow(new VariableData(variable.VariableId, variable.Name, variable.Type,
                    variable.Register, variable.Comment)));
            }

            ValidateVariables();
            // The status variable may have changed with the model, so its displayed name is
            // refreshed.
            OnPropertyChanged(nameof(StatusVariableName));
        }

        private void AddVariable()
        {
            // When creation fails, the table and selection stay as they were.
            var result = _addNewVariableService.Create();
            if (!result.IsSuccess)
            {
                return;
            }

            var row = CreateRow(result.Value);
            Variables.Add(row);
            // Selects the new row so the editor opens it before validation runs.
            VariableEditor.SelectedVariable = row;
            ValidateVariables();
        }

        private void DeleteVariable()
        {
            var row = VariableEditor.SelectedVariable;
            // With no selection, or when the model refuses the delete, the table is left
            // untouched.
            if (row is null || !_deleteVariableService.DeleteByVariableId(row.VariableId).IsSuccess)
            {
                return;
            }

            // The selection is cleared first, so the editor does not keep editing a row that is
            // being removed.
            VariableEditor.SelectedVariable = null;
            Variables.Remove(row);
            ValidateVariables();
        }

        private void ReplicateVariable()
        {
            var row = VariableEditor.SelectedVariable;
            if (row is null)
            {
                return;
            }

            var result = _replicateVariableService.Replicate(new ReplicateVariableCommand(row.VariableId));
            if (!result.IsSuccess)
            {
                return;
            }

            // Each copy the service returns is added as a new row at the end of the table.
            foreach (var data in result.Value)
            {
                Variables.Add(CreateRow(data));
            }

            ValidateVariables();
        }

        private void ChangeStatusVariable()
        {
            // The device is marked modified only when the change succeeded. The displayed name is
            // refreshed in either case.
            if (_changeVariableService.ChangeStatusVariable().IsSuccess)
            {
                _deviceModel.IsModified = true;
            }

            OnPropertyChanged(nameof(StatusVariableName));
        }

        private void ValidateVariables()
        {
            // A hash set makes each row's lookup constant-time. Rows whose ids are absent from it
            // count as valid.
            var invalidVariables = _validateDeviceVariablesService.Validate(_deviceModel).ToHashSet();
            foreach (var row in Variables)
            {
                row.IsValid = !invalidVariables.Contains(row.VariableId);
            }

            OnPropertyChanged(nameof(HasError));
        }

        private static VariableViewModel CreateRow(VariableData data)
        {
            // The register is shown as an invariant-culture string, and the type as its display
            // name.
            return new VariableViewModel
            {
                VariableId = data.VariableId,
                Name = data.Name,
                Type = GetTypeName(data.Type),
                Register = data.Register.ToString(CultureInfo.InvariantCulture),
                Comment = data.Comment
            };
        }

        /// <summary>
        /// The same names as the type choices of <see cref="VariablePresenter"/>.
        /// </summary>
        private static string GetTypeName(VariableType type)
        {
            // A type without a listed name falls back to its enum name.
            return type switch
            {
                VariableType.Binary => Resources_ProgrammableRelay.String3,
                VariableType.UInt32 => Resources_ProgrammableRelay.String4,
                VariableType.Float32 => Resources_ProgrammableRelay.String5,
                _ => type.ToString()
            };
        }
    }
}
