/*
 * Binds the LoRa network settings of one interface to an editor view. Each index property converts
 * between a list position and an enum value by a plain int cast. Each setter writes straight into
 * the model's network parameters and raises the notifications that depend on it. Text fields go
 * through ValidatedParameterViewModel, which passes a value to the model only when it is valid.
 * UpdateByModel reloads every text field from the model and then refreshes all bindings.
 */
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using CommunityToolkit.Mvvm.ComponentModel;
using Jalmenex.InterfaceLora.Domain;
using Jalmenex.InterfaceLora.Infrastructure.Adapters.Validation;
using Jalmenex.InterfaceLora.Properties;

namespace Jalmenex.InterfaceLora.Infrastructure.Adapters.ViewModels
{
    /// <summary>
    /// Editor of the network parameters of the interface. Choices go to the model at once; text
    /// fields go there only when their validator accepts them.
    /// </summary>
    internal sealed class NetworkParametersViewModel : ObservableObject, INodeContainerContentPresenter
    {
        private const char Colon = ':';
        private readonly InterfaceLoraModel _interfaceModel;
        private readonly IReadOnlyList<ValidatedParameterViewModel> _textParameters;

        public NetworkParametersViewModel(InterfaceLoraModel interfaceModel,
            IValidator<string> deviceAddressValidator,
            IValidator<string> timeoutValidator,
            IValidator<string> identifierValidator,
            IValidator<string> keyValidator)
        {
            _interfaceModel = interfaceModel;
            var parameters = interfaceModel.NetworkParameters;
            // Only digits and upper-case A to F may be typed, so lower-case hex letters are
            // refused as input.
            var hexFilter = new Regex("[^0-9A-F]+");

            // Each region shows its DisplayAttribute name or, failing that, its enum name, in
            // declaration order. RegionIndex casts positions directly, so positions match regions
            // only while the enum values run from 0 in steps of one.
            RegionOptions = Enum.GetValues(typeof(RegionIdentifier)).Cast<RegionIdentifier>()
                .Select(item => typeof(RegionIdentifier).GetField(item.ToString())
                    .GetCustomAttribute<DisplayAttribute>()?.Name ?? item.ToString())
                .ToArray();
            // ActivationTypeIndex casts the position directly, so this order must match
            // ActivationType's numeric values.
            ActivationTypeOptions = [Resources.OTAA, Resources.ABP];

            // Accepts digits only. The model's Timeout is set with ushort.Parse, after
            // timeoutValidator has accepted the text.
            Timeout = new(string.Empty, Resources.Timeout + Colon, timeoutValidator,
                value => parameters.Timeout = ushort.Parse(value, CultureInfo.InvariantCulture), new Regex("[^0-9]+"));
            DeviceAddress = new(string.Empty, Resources.DevAddrDescription + Colon, deviceAddressValidator,
                value => parameters.DeviceAddress = value, hexFilter);
            // The three key fields share one validator, so all of them are held to the same rule.
            NetworkSessionKey = new(string.Empty, Resources.NwkSKeyDescription + Colon, keyValidator,
                value => parameters.NetworkSessionKey = value, hexFilter);
            ApplicationSessionKey = new(string.Empty, Resources.AppSKeyDescription + Colon, keyValidator,
                value => parameters.ApplicationSessionKey = value, hexFilter);
            ApplicationId = new(string.Empty, Resources.AppEUIDescription + Colon, identifierValidator,
                value => parameters.ApplicationId = value, hexFilter);
            DeviceId = new(string.Empty, Resources.DevEUIDescription + Colon, identifierValidator,
                value => parameters.DeviceId = value, hexFilter);
            EncryptingKey = new(string.Empty, Resources.AppKeyDescription + Colon, keyValidator,
                value => parameters.EncryptingKey = value, hexFilter);
            // Only these text fields can carry a warning. The choices and check boxes always hold
            // a model value.
            _textParameters = [Timeout, DeviceAddress, NetworkSessionKey, ApplicationSessionKey, ApplicationId, DeviceId,
                EncryptingKey];

            // Setting each field's Value here runs its validator and, when it is valid, writes the
            // same value back to the model.
            UpdateByModel();
        }

        public IReadOnlyList<string> RegionOptions { get; }

        public int RegionIndex
        {
            get => (int)_interfaceModel.NetworkParameters.Region;
            set
            {
                // The model changes first, so the notifications below read the new region.
                _interfaceModel.NetworkParameters.Region = (RegionIdentifier)value;
                OnPropertyChanged(nameof(RegionIndex));
                // The data rates are described differently for the US region.
                OnPropertyChanged(nameof(DataRateOptions));
                OnPropertyChanged(nameof(DataRateIndex));
            }
        }

        public IReadOnlyList<string> DataRateOptions
        {
            get
            {
                // Selecting Us915 switches every data-rate label to the resource keys starting
                // with UsaDR.
                var isUsa = _interfaceModel.NetworkParameters.Region == RegionIdentifier.Us915;
                // For example, data rate 3 under Us915 looks up "UsaDR3" and shows its name
                // followed by that text in parentheses. A missing resource leaves the parentheses
                // empty.
                return Enum.GetValues(typeof(DataRate)).Cast<DataRate>()
                    .Select(item => $"{item} ({Resources.ResourceManager.GetString((isUsa ? "UsaDR" : "DefaultDR") + (int)item, Resources.Culture)})")
                    .ToArray();
            }
        }

        public int DataRateIndex
        {
            get => (int)_interfaceModel.NetworkParameters.DataRate;
            set
            {
                _interfaceModel.NetworkParameters.DataRate = (DataRate)value;
                OnPropertyChanged(nameof(DataRateIndex));
            }
        }

        public bool AdaptiveMode
        {
            get => _interfaceModel.NetworkParameters.AdaptiveMode;
            set
            {
                _interfaceModel.NetworkParameters.AdaptiveMode = value;
                OnPropertyChanged(nameof(AdaptiveMode));
            }
        }

        public bool ConfirmDataTransfer
        {
            get => _interfaceModel.NetworkParameters.ConfirmDataTransfer;
            set
            {
                _interfaceModel.NetworkParameters.ConfirmDataTransfer = value;
                OnPropertyChanged(nameof(ConfirmDataTransfer));
            }
        }

        public bool NotifyOnPowerFail
        {
            get => _interfaceModel.NetworkParameters.NotifyOnPowerFail;
            set
            {
                _interfaceModel.NetworkParameters.NotifyOnPowerFail = value;
                OnPropertyChanged(nameof(NotifyOnPowerFail));
            }
        }

        /// <summary>
        /// The view can use this to disable the power-fail check box on modules that cannot report
        /// a power loss.
        /// </summary>
        public bool CanChangeNotifyOnPowerFail => _interfaceModel.CanChangeNotifyOnPowerFail;

        public IReadOnlyList<string> ActivationTypeOptions { get; }

        public int ActivationTypeIndex
        {
            get => (int)_interfaceModel.NetworkParameters.ActivationType;
            set
            {
                _interfaceModel.NetworkParameters.ActivationType = (ActivationType)value;
                OnPropertyChanged(nameof(ActivationTypeIndex));
                // An activation change switches which group of text fields the view shows.
                OnPropertyChanged(nameof(IsOtaa));
                OnPropertyChanged(nameof(IsAbp));
            }
        }

        /// <summary>
        /// Over the air the device joins with its identifiers and the application key; by
        /// personalization it has its address and session keys.
        /// </summary>
        public bool IsOtaa => _interfaceModel.NetworkParameters.ActivationType == ActivationType.OTAA;

        public bool IsAbp => _interfaceModel.NetworkParameters.ActivationType == ActivationType.ABP;

        public ValidatedParameterViewModel Timeout { get; }

        public ValidatedParameterViewModel DeviceAddress { get; }

        public ValidatedParameterViewModel NetworkSessionKey { get; }

        public ValidatedParameterViewModel ApplicationSessionKey { get; }

        public ValidatedParameterViewModel ApplicationId { get; }

        public ValidatedParameterViewModel DeviceId { get; }

        public ValidatedParameterViewModel EncryptingKey { get; }

        public string RegionDescription => $"{Resources.Region}{Colon}";

        public string DataRateDescription => $"{Resources.DataRate}{Colon}";

        public string AdaptiveModeDescription => Resources.AdaptiveMode;

        public string ConfirmDataTransferDescription => Resources.DataTransferConfirm;

        public string NotifyOnPowerFailDescription => Resources.NotifyOnPowerFail;

        public string ActivationTypeDescription => $"{Resources.ActivationType}{Colon}";

        /// <summary>
        /// Reports a warning on a hidden field too, since every text field is checked whatever the
        /// activation type.
        /// </summary>
        public bool HasError => _textParameters.Any(item => item.IsWarningVisible);

        public void UpdateByModel()
        {
            var parameters = _interfaceModel.NetworkParameters;
            // Invariant formatting matches the invariant parse in the Timeout update action.
            Timeout.Value = parameters.Timeout.ToString(CultureInfo.InvariantCulture);
            DeviceAddress.Value = parameters.DeviceAddress;
            NetworkSessionKey.Value = parameters.NetworkSessionKey;
            ApplicationSessionKey.Value = parameters.ApplicationSessionKey;
            ApplicationId.Value = parameters.ApplicationId;
            DeviceId.Value = parameters.DeviceId;
            EncryptingKey.Value = parameters.EncryptingKey;

            // An empty property name refreshes every binding of the view.
            OnPropertyChanged(string.Empty);
        }
    }
}
