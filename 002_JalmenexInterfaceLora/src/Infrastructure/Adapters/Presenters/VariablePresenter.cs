/*
 * Presents one selected LoRa variable for editing and keeps the row view model and the matching
 * domain model in step. Assigning SelectedVariable looks the domain model up by id and fills the
 * combo indexes, the register and the name fields, then raises change notifications for every
 * bound property. Later edits go two ways: the index setters call the type and mode services, and
 * the Name and Register fields call UpdateNameValue and UpdateRegisterAddressValue, which are
 * passed in as their update delegates. The register validator is shared state whose maximum
 * depends on the selected variable's register count, so it is recomputed after a selection, type
 * or count change. VariableRegisterWasAffected is raised after changes that can move or resize a
 * variable's registers.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Jalmenex.InterfaceLora.Application;
using Jalmenex.InterfaceLora.Application.Commands;
using Jalmenex.InterfaceLora.Domain;
using Jalmenex.InterfaceLora.Infrastructure.Adapters.ViewModels;
using Jalmenex.InterfaceLora.Infrastructure.Adapters.Validation;
using Jalmenex.InterfaceLora.Properties;
using Jalmenex.ProgrammableRelay;
using System.Text.RegularExpressions;
using Resources = Jalmenex.InterfaceLora.Properties.Resources;
using Resources_ProgrammableRelay = Jalmenex.ProgrammableRelay.Properties.Resources;

namespace Jalmenex.InterfaceLora.Infrastructure.Adapters.Presenters
{
    internal sealed class VariablePresenter : ObservableObject
    {
        private readonly LoraDeviceModel _deviceModel;
        /// <summary>
        /// Parallel to ModbusFunctionOptions: index 0 ("Yes") maps to true and index 1 ("No") maps
        /// to false.
        /// </summary>
        private readonly IList<bool> _modbusFunctionValues;
        /// <summary>
        /// Parallel to RegisterCountOptions: index 0 means one register and index 1 means two.
        /// </summary>
        private readonly IList<int> _registerCountValues;
        /// <summary>
        /// Parallel to VariableTypeOptions, so the option text at index i names the type at index i
        /// here.
        /// </summary>
        private readonly IList<VariableType> _variableTypeValues;
        private readonly ChangeVariableModeService _changeVariableModeService;
        private readonly ChangeVariableTypeService _changeVariableTypeService;
        private readonly ChangeVariableService _changeVariableService;
        private readonly UintValueValidator _registerAddressValidator;
        private const char Colon = ':';
        private VariableViewModel _selectedVariable;
        /// <summary>
        /// Raised after any change that can alter where a variable's registers lie or how many it
        /// uses.
        /// </summary>
        public event Action VariableRegisterWasAffected;

        /// <summary>
        /// An index of -1 means no combo entry is selected.
        /// </summary>
        private int _selectedVariableTypeIndex = -1;
        private int _readFunctionIndex = -1;
        private int _writeFunctionIndex = -1;
        private int _selectedRegisterCountIndex = -1;

        public string SelectedTypeWarningMessage { get; set; } = string.Empty;

        public VariablePresenter(LoraDeviceModel deviceModel,
            ChangeVariableModeService changeVariableModeService,
            ChangeVariableTypeService changeVariableTypeService,
            ChangeVariableService changeVariableService)
        {
            _deviceModel = deviceModel;
            _changeVariableModeService = changeVariableModeService;
            _changeVariableTypeService = changeVariableTypeService;
            _changeVariableService = changeVariableService;

            // Starts with the device's full address range. The maximum is lowered later to fit the
            // selected variable's register count.
            _registerAddressValidator = new UintValueValidator(deviceModel.RegisterAddressRange.StartAddress,
                deviceModel.RegisterAddressRange.EndAddress);
            // This pattern matches runs of non-digit characters. The pattern for Name matches any
            // text.
            Register = new(string.Empty, Resources.Register + Colon, _registerAddressValidator, UpdateRegisterAddressValue,
                new Regex(@"[^0-9]+"));

            Name = new(string.Empty, Resources.Name + Colon, new StringValueValidator(), UpdateNameValue,
                new Regex(@".*"));
            // A change in the name warning must refresh CanChangeSelectedRow, which depends on it.
            Name.PropertyChanged += OnNamePropertyChanged;

            ModbusFunctionOptions = [Resources.Yes, Resources.No];
            _modbusFunctionValues = [true, false];

            RegisterCountOptions = ["1", "2"];
            _registerCountValues = [1, 2];

            VariableTypeOptions = [Resources_ProgrammableRelay.String3, Resources_ProgrammableRelay.String4,
                Resources_ProgrammableRelay.String5];
            _variableTypeValues = [VariableType.Binary, VariableType.UInt32, VariableType.Float32];

            ChangeCommandVariableCommand = new(ChangeCommandVariable);
            ChangeStatusVariableCommand = new(ChangeStatusVariable);
        }

        public IReadOnlyList<string> ModbusFunctionOptions { get; }

        public IReadOnlyList<string> VariableTypeOptions { get; }

        public IReadOnlyList<string> RegisterCountOptions { get; }

        public VariableViewModel? SelectedVariable
        {
            get => _selectedVariable;
            set
            {
                // The value is stored first because the SelectedVariableModel lookup reads
                // _selectedVariable.
                _selectedVariable = value;
                var selectedVariableModel = SelectedVariableModel;
                // A row whose id is missing from the device model is handled as if nothing were
                // selected.
                if (selectedVariableModel is null || _selectedVariable is null)
                {
                    _selectedVariableTypeIndex = -1;
                    _readFunctionIndex = -1;
                    _writeFunctionIndex = -1;

                    Register.Value = string.Empty;
                    Register.IsWarningVisible = false;

                    Name.Value = string.Empty;
                    Name.IsWarningVisible = false;
                }
                else
                {
                    // A function code above 0 maps to true and index 0 ("Yes"). A code of 0 maps
                    // to index 1 ("No").
                    _readFunctionIndex = _modbusFunctionValues.IndexOf(selectedVariableModel.GetReadFunction() > 0);
                    _writeFunctionIndex = _modbusFunctionValues.IndexOf(selectedVariableModel.GetWriteFunction() > 0);
                    // A count of 1 gives index 0 and a count of 2 gives index 1. Any other count
                    // gives -1.
                    _selectedRegisterCountIndex = _registerCountValues.IndexOf(selectedVariableModel.GetRegisterCount());
                    // A type that is missing from _variableTypeValues gives -1, which leaves the
                    // type combo empty.
                    _selectedVariableTypeIndex = _variableTypeValues.IndexOf(selectedVariableModel.Type);

                    // The maximum is set before the address is assigned, so the loaded address is
                    // judged against this variable's register count.
                    _registerAddressValidator.ChangeMaxValue(GetRegisterAddressMaxValue());
                    Register.Value = _selectedVariable.Register;
                    Name.Value = _selectedVariable.Name;
                }

                // Every bound value depends on the selection, so all of them are refreshed
                // together.
                OnPropertyChanged(nameof(Name));
                OnPropertyChanged(nameof(Register));
                OnPropertyChanged(nameof(Comment));
                OnPropertyChanged(nameof(SelectedTypeIndex));
                OnPropertyChanged(nameof(ReadFunctionIndex));
                OnPropertyChanged(nameof(WriteFunctionIndex));
                OnPropertyChanged(nameof(RegisterCountIndex));
                OnPropertyChanged(nameof(IsRegisterCountVisible));
                OnPropertyChanged(nameof(CommandVariableName));
                OnPropertyChanged(nameof(StatusVariableName));
                OnPropertyChanged(nameof(WriteOnChange));
                OnPropertyChanged(nameof(IsWriteOnChangeVisible));
                OnPropertyChanged(nameof(CanEdit));
            }
        }

        public ValidatedParameterViewModel Name { get; }

        private void OnNamePropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ValidatedParameterViewModel.IsWarningVisible))
            {
                OnPropertyChanged(nameof(CanChangeSelectedRow));
            }
        }

        private void UpdateNameValue(string value)
        {
            // Nothing is stored while no row is selected.
            if (_selectedVariable is null)
            {
                return;
            }

            // Writes to the domain model first, then mirrors the value into the grid row.
            SelectedVariableModel!.Name = value;

            _selectedVariable.Name = value;
        }

        /// <summary>
        /// Applies a type change through the service. On failure it shows the first error returned,
        /// or an empty text if there is none. In both cases it resets the count combo to one
        /// register and recomputes the address maximum, then re-runs the address check.
        /// </summary>
        public int SelectedTypeIndex
        {
            get => _selectedVariableTypeIndex;
            set
            {
                _selectedVariableTypeIndex = value;
                if (_selectedVariable is null)
                {
                    return;
                }

                // An index outside 0 to 2, such as -1, throws here.
                var variableType = _variableTypeValues[_selectedVariableTypeIndex];
                var command = new ChangeVariableTypeCommand(_selectedVariable.VariableId, variableType);
                var result = _changeVariableTypeService.ChangeType(command);
                if (result.IsSuccess)
                {
                    IsSelectedTypeWarningVisible = false;
                }
                else
                {
                    IsSelectedTypeWarningVisible = true;
                    SelectedTypeWarningMessage = result.Errors.FirstOrDefault() ?? string.Empty;
                    OnPropertyChanged(nameof(SelectedTypeWarningMessage));
                }

                // Only the combo index is reset here. The model's register count is not changed by
                // this line.
                _selectedRegisterCountIndex = 0;
                _selectedVariable.Type = VariableTypeOptions[_selectedVariableTypeIndex];
                _registerAddressValidator.ChangeMaxValue(GetRegisterAddressMaxValue());
                EnforceRegisterAddressValidation();

                OnPropertyChanged(nameof(CanChangeSelectedRow));
                OnPropertyChanged(nameof(IsSelectedTypeWarningVisible));
                OnPropertyChanged(nameof(IsRegisterCountVisible));
                OnPropertyChanged(nameof(RegisterCountIndex));
                // Raised even when the type change failed.
                VariableRegisterWasAffected?.Invoke();
            }
        }
        public bool IsSelectedTypeWarningVisible { get; set; }

        /// <summary>
        /// A row may be left only when neither the type warning nor the name warning is showing.
        /// </summary>
        public bool CanChangeSelectedRow => !IsSelectedTypeWarningVisible && !Name.IsWarningVisible;

        public ValidatedParameterViewModel Register { get; }

        /// <summary>
        /// Stores the address as a number in the domain model and as text in the grid row.
        /// </summary>
        private void UpdateRegisterAddressValue(string value)
        {
            if (_selectedVariable is null)
            {
                return;
            }

            // The text has to consist of digits that fit in a uint, or the parse throws.
            SelectedVariableModel!.Register = uint.Parse(value);

            _selectedVariable.Register = Register.Value;

            VariableRegisterWasAffected?.Invoke();
        }

        public int ReadFunctionIndex
        {
            get => _readFunctionIndex;
            set
            {
                _readFunctionIndex = value;
                if (_selectedVariable is null)
                {
                    return;
                }

                // Read index 0 ("Yes") selects Read mode. Any other index selects Write mode.
                var mode = value == 0 ? VariableMode.Read : VariableMode.Write;
                var command = new ChangeVariableModeCommand(_selectedVariable.VariableId, mode);
                var result = _changeVariableModeService.Change(command);
                if (result.IsSuccess)
                {
                    // On success the service returns a name, which replaces the one shown in the
                    // row and in the Name field.
                    _selectedVariable.Name = result.Value;
                    Name.Value = result.Value;
                    OnPropertyChanged(nameof(Name));
                    OnPropertyChanged(nameof(IsWriteOnChangeVisible));
                }

                // Read and write are kept exclusive: when read is 0 ("Yes"), write becomes 1
                // ("No"), and the other way round.
                _writeFunctionIndex = value == 0 ? 1 : 0;
                OnPropertyChanged(nameof(WriteFunctionIndex));
                VariableRegisterWasAffected?.Invoke();
            }
        }

        public int WriteFunctionIndex
        {
            get => _writeFunctionIndex;
            set
            {
                _writeFunctionIndex = value;
                if (_selectedVariable is null)
                {
                    return;
                }

                // Mirrors ReadFunctionIndex: write index 0 selects Write mode.
                var mode = value == 0 ? VariableMode.Write : VariableMode.Read;
                var command = new ChangeVariableModeCommand(_selectedVariable.VariableId, mode);
                var result = _changeVariableModeService.Change(command);
                if (result.IsSuccess)
                {
                    _selectedVariable.Name = result.Value;
                    Name.Value = result.Value;
                    OnPropertyChanged(nameof(Name));
                    OnPropertyChanged(nameof(IsWriteOnChangeVisible));
                }

                // Sets the opposite read index without calling the read setter, so the mode
                // service runs only once.
                _readFunctionIndex = value == 0 ? 1 : 0;
                OnPropertyChanged(nameof(ReadFunctionIndex));
                VariableRegisterWasAffected?.Invoke();
            }
        }
        
        /// <summary>
        /// Maps the chosen index to a register count and stores it in the model. It then narrows
        /// the address maximum and re-runs the address check.
        /// </summary>
        public int RegisterCountIndex
        {
            get => _selectedRegisterCountIndex;
            set
            {
                _selectedRegisterCountIndex = value;
                var selectedVariableModel = SelectedVariableModel;
                if (selectedVariableModel is null)
                {
                    return;
                }

                var registerCount = _registerCountValues[_selectedRegisterCountIndex];
                selectedVariableModel.SetRegisterCount(registerCount);
                _registerAddressValidator.ChangeMaxValue(GetRegisterAddressMaxValue());

                EnforceRegisterAddressValidation();
                VariableRegisterWasAffected?.Invoke();
            }
        }

        /// <summary>
        /// Shows the register count choice only for 32-bit integer types.
        /// </summary>
        public bool IsRegisterCountVisible => SelectedVariableModel?.Type is VariableType.Int32 or VariableType.UInt32;

        /// <summary>
        /// Gives an empty text when nothing is selected, and Resources.NotSelectedVariableName when
        /// no command variable is linked.
        /// </summary>
        public string CommandVariableName => SelectedVariableModel is null
            ? string.Empty
            : SelectedVariableModel.CommandVariable is null
                ? Resources.NotSelectedVariableName : SelectedVariableModel.CommandVariable.NameVariable;

        public RelayCommand ChangeCommandVariableCommand { get; }

        private void ChangeCommandVariable()
        {
            if (_selectedVariable is null)
            {
                return;
            }

            // The service picks the new command variable. Afterwards only its displayed name is
            // refreshed.
            _changeVariableService.ChangeCommandVariable(_selectedVariable.VariableId);
            OnPropertyChanged(nameof(CommandVariableName));
        }

        /// <summary>
        /// Same rule as CommandVariableName, applied to the status variable.
        /// </summary>
        public string StatusVariableName => SelectedVariableModel is null
            ? string.Empty
            : SelectedVariableModel.StatusVariable is null
                ? Resources.NotSelectedVariableName : SelectedVariableModel.StatusVariable.NameVariable;

        public RelayCommand ChangeStatusVariableCommand { get; }

        private void ChangeStatusVariable()
        {
            if (_selectedVariable is null)
            {
                return;
            }

            // The service picks the new status variable. Afterwards only its displayed name is
            // refreshed.
            _changeVariableService.ChangeStatusVariable(_selectedVariable.VariableId);
            OnPropertyChanged(nameof(StatusVariableName));
        }

        public bool WriteOnChange
        {
            // Reads as false when nothing is selected.
            get => SelectedVariableModel?.WriteOnChange ?? false;
            set
            {
                var selectedVariableModel = SelectedVariableModel;
                if (selectedVariableModel is null)
                {
                    return;
                }

                // Stored only in the domain model. The grid row has no matching field.
                selectedVariableModel.WriteOnChange = value;
            }
        }

        /// <summary>
        /// The write-on-change option applies only to variables in Write mode.
        /// </summary>
        public bool IsWriteOnChangeVisible => SelectedVariableModel?.Mode == VariableMode.Write;

        public string Comment
        {
            get => SelectedVariableModel?.Comment ?? string.Empty;
            set
            {
                var selectedVariableModel = SelectedVariableModel;
                if (selectedVariableModel is null)
                {
                    return;
                }

                selectedVariableModel.Comment = value;

                // A non-null model implies a selected row, so _selectedVariable is set here.
                _selectedVariable.Comment = value;
            }
        }

        /// <summary>
        /// Searched by id in the device's variable list on every access. Returns null when nothing
        /// is selected or the id is missing.
        /// </summary>
        private LoraVariableModel? SelectedVariableModel
        {
            get
            {
                if (_selectedVariable is null)
                {
                    return null;
                }

                return _deviceModel.Variables.FirstOrDefault(item => item.VariableId == _selectedVariable.VariableId);
            }
        }

        public bool CanEdit => _selectedVariable is not null;

        /// <summary>
        /// Lowers the top address so the last register still fits. For example, with EndAddress
        /// 65535 and a count of 2, the maximum is 65535 - 2 + 1 = 65534. With no model, the count
        /// defaults to 1 and the maximum equals EndAddress.
        /// </summary>
        private uint GetRegisterAddressMaxValue()
        {
            var count = SelectedVariableModel?.GetRegisterCount() ?? 1;
            return _deviceModel.RegisterAddressRange.EndAddress - (uint)count + 1;
        }

        private void EnforceRegisterAddressValidation()
        {
            // Reassigns the current text to itself so the Register field handles it again under
            // the changed maximum.
            Register.Value = Register.Value;
        }

        /// <summary>
        /// Field labels are resource texts followed by a colon.
        /// </summary>
        public string TypeDescription => $"{Resources.Type}{Colon}";

        public string ReadFunctionDescription => $"{Resources.ReadFunction}{Colon}";

        public string WriteFunctionDescription => $"{Resources.WriteFunction}{Colon}";

        public string RegisterCountDescription => $"{Resources.RegisterCount}{Colon}";

        public string CommentDescription => $"{Resources.Comment}{Colon}";

        public string ByCommandDescription => $"{Resources.ByCommand}{Colon}";

        public string StatusDescription => $"{Resources.Status}{Colon}";
    }
}
