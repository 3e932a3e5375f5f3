/*
 * Drives the network-variable property panel. It holds the MappingParameterViewModel on display,
 * builds new ones from MappingParameter data, and swaps them in through the one-way bindable
 * SelectedItem. Update calls are ignored unless the panel is visible and they concern the variable
 * on display. The presenter also serves as the view models' service provider, supplying only the
 * code-page text validator, and as the source of path hints. ParameterComponent must be assigned
 * before properties are shown or updated; CreateMappingParameterComponent builds a component wired
 * back to this presenter.
 */
using MVP;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.VariableTable;
using ProgramRelayFBD.ApplicationLayer.Services;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable;
using Jalmenex.ExternalInterfaces;
using Jalmenex.General.Annotations;
using Jalmenex.MessageBox;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable
{
    public sealed class NetworkVariableExtensionPanelPresenter: ExtensionPanelPresenter, IMappingParameterPresenter, IServiceProvider, IValueSource
    {
        /// <summary>
        /// Starts as the empty placeholder. It becomes null if SelectedItem is given anything other
        /// than a MappingParameterViewModel.
        /// </summary>
        private MappingParameterViewModel _currentViewModel;
        private readonly IValidateTextByCodePageService _validateTextByCodePage;

        /// <summary>
        /// ShowMappingParameterProperties and UpdateViewModel throw InvalidOperationException while
        /// this is null. UpdateMinAndMaxValueByDefault just skips the call.
        /// </summary>
        public IMappingParameterComponent ParameterComponent { get; set; }

        /// <summary>
        /// Gets or sets the selected item in the property panel list.
        /// </summary>
        [Bindable(true, BindingDirection.OneWay)]
        public override ICustomTypeDescriptor SelectedItem
        {
            get
            {
                return _currentViewModel;
            }
            set
            {
                _currentViewModel = value as MappingParameterViewModel;
                OnPropertyChanged(nameof(SelectedItem));
            }
        }

        internal NetworkVariableExtensionPanelPresenter(IValidateTextByCodePageService validateTextByCodePage)
        {
            _validateTextByCodePage = validateTextByCodePage ?? throw new ArgumentNullException(nameof(validateTextByCodePage));
            // Passing the presenter as service provider lets even the placeholder resolve the
            // code-page validator.
            _currentViewModel = MappingParameterViewModel.AsEmpty(this);

            // The provider is registered for the tuple-list type itself, so it applies to every
            // such list described through TypeDescriptor, including EnumValues in the grid. Each
            // new presenter adds another registration.
            TypeDescriptor.AddProvider(new ListStringDescriptionProvider(typeof(List<(ushort Order, string Value)>), this), typeof(List<(ushort Order, string Value)>));
        }

        public void ShowMappingParameterProperties([CanBeNull] MappingParameter? parameterData, Guid variableUId, Jalmenex.ProgrammableRelay.VariableType variableType, IEnumerable<string> pathHints, IEnumerable<(ushort Order, string Value)> enumValues)
        {
            // Checked before the null case, so even showing the empty placeholder requires a
            // component.
            if (ParameterComponent == null)
                throw new InvalidOperationException();

            SelectedItem = parameterData == null ? MappingParameterViewModel.AsEmpty(this) : CreateViewModel(parameterData, ParameterComponent, variableUId, pathHints, enumValues);
        }
        public void ShowEmptyPropeties()
        {
            SelectedItem = MappingParameterViewModel.AsEmpty(this);
        }

        public void UpdateViewModel(MappingParameter parameter, Guid variableUId)
        {
            // Skipped while the panel is hidden or another variable is on display. Otherwise the
            // view model is rebuilt with the current path hints and enum values.
            if (!IsPanelVisible || _currentViewModel.VariableUId != variableUId)
                return;

            if (ParameterComponent == null)
                throw new InvalidOperationException();

            SelectedItem = CreateViewModel(parameter, ParameterComponent, variableUId, _currentViewModel.Paths, _currentViewModel.EnumValues);
        }

        public void UpdateMappingTypeCollection(Jalmenex.ProgrammableRelay.VariableType variableType, Guid variableUId)
        {
            if (!IsPanelVisible || _currentViewModel.VariableUId != variableUId)
                return;

            // Any other variable type has no mapping types to choose from.
            _currentViewModel.SupportedMappingTypes = GetSupportedMappingTypesByVariableType(variableType);
        }

        /// <summary>
        /// Если переменной присвоено значение, находящееся вне заданного диапазона, то обратиться с вопросом об исправлении.
        /// </summary>
        public bool ShowDefaultValueErrorDialog(string variableName, string newDefaultValue)
        {
            // Returns true only when the user answers Yes. Both arguments are formatted into the
            // resource message.
            return MessageBoxEx.Show(string.Format(Resources.VariableTable_DefaultValueInInvalidRange, variableName, newDefaultValue),
                               Brand.Current.AppTitle,
                               MessageBoxButtons.YesNo,
                               JalmenexSystemImages.Exclamation) == DialogResult.Yes;
        }

        public void UpdateMinAndMaxValueByDefault()
        {
            // Guid.Empty means the placeholder is shown, so there is no variable to reload.
            // Otherwise the component is asked to show the current variable's properties again.
            if (!IsPanelVisible || _currentViewModel.VariableUId == Guid.Empty)
                return;

            ParameterComponent?.ShowPropertiesByVariableUId(_currentViewModel.VariableUId);
        }

        public Guid GetSelectedVariableUniqueId()
        {
            // The null check covers a SelectedItem that was not a MappingParameterViewModel.
            return _currentViewModel?.VariableUId ?? Guid.Empty;
        }

        #region MappingParameterReferenceSource implementation

        public override IEnumerable<string> GetAll()
        {
            // Path hints come from the view model on display, so they change whenever SelectedItem
            // does.
            return _currentViewModel.Paths;
        }

        #endregion

        #region Private methods

        private static MappingType[] GetSupportedMappingTypesByVariableType(Jalmenex.ProgrammableRelay.VariableType variableType)
        {
            // Only UInt32 and Single have mapping types to choose from. A Single variable gets a
            // one-element array holding the enum's default value.
            return (variableType switch
            {
                Jalmenex.ProgrammableRelay.VariableType.UInt32 => new MappingType[] { MappingType.Decimal, MappingType.Hex, MappingType.Binary, MappingType.Enum },
                Jalmenex.ProgrammableRelay.VariableType.Single => new MappingType[1],
                _ => new MappingType[0],
            });
        }

        private MappingParameterViewModel CreateViewModel( MappingParameter parameterData, IMappingParameterComponent component, Guid variableUId, IEnumerable<string> paths, IEnumerable<(ushort Order, string Value)> enumValues)
        {
            // Each value is paired with the same default that AsEmpty uses, so the grid marks only
            // values that differ. A missing MinValue or MaxValue becomes a null string, and the
            // offered mapping types follow the parameter's DataType.
            return new MappingParameterViewModel(
                    new ValueWithDefault<string>(parameterData.Name, string.Empty),
                    new ValueWithDefault<string>(parameterData.MinValue?.ToString(), string.Empty),
                    new ValueWithDefault<string>(parameterData.MaxValue?.ToString(), string.Empty),
                    new ValueWithDefault<Visibility>(parameterData.IsVisible ? Visibility.Yes : Visibility.No, Visibility.Yes),
                    new ValueWithDefault<Editable>(parameterData.IsEditable ? Editable.Yes : Editable.No, Editable.Yes),
                    new ValueWithDefault<bool>(parameterData.IsArchivable, false),
                    new ValueWithDefault<MappingType>(MappingParameterTranslator.From(parameterData.MappingType), MappingType.Decimal),
                    new ValueWithDefault<string>(parameterData.Path, string.Empty),
                    component,
                    variableUId,
                    GetSupportedMappingTypesByVariableType(parameterData.DataType),
                    paths,
                    enumValues,
                    this);
        }

        #endregion

        #region IServiceProvider implementation

        public object GetService(Type serviceType)
        {
            // IsAssignableFrom also matches any type the validator type can be assigned to, such
            // as object or a base interface. Every other request throws NotSupportedException
            // instead of returning null.
            if (serviceType.IsAssignableFrom(typeof(IValidateTextByCodePageService)))
                return _validateTextByCodePage;

            throw new NotSupportedException();
        }

        #endregion

        /// <summary>
        /// Gets the title of panel.
        /// </summary>
        /// <value>The name of panel.</value>
        public override string Title => Resources.SettingParameter;

        internal MappingParameterComponent CreateMappingParameterComponent(IMappingParameterRepository mappingParameterRepository, IVariableManager variableManager)
        {
            // The component is bound to this presenter and shares its validator, but it is not
            // stored in ParameterComponent here.
            return new MappingParameterComponent(this, mappingParameterRepository, variableManager, _validateTextByCodePage);
        }
    }
}
