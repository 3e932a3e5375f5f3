/*
 * Drives the property-grid panel for one array variable. UpdateArrayVariable swaps in a fresh
 * ArrayVariableViewModel built from the array's range text and element type. Edits made in the
 * grid come back through that view model's PropertyChanged event. OnViewModelPropertyChanged turns
 * a changed ElementType or Range into a call to the matching change service, passing the array's
 * UniqueId and CurrentPage. Until UpdateArrayVariable is first called, the panel holds a
 * placeholder view model with default values and no handler attached, so grid edits on it reach no
 * service.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using MVP;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable
{
    /// <summary>
    /// Панель просмотра массива
    /// </summary>
    public sealed class ArrayVariableExtensionPanelPresenter : ExtensionPanelPresenter
    {
        /// <summary>
        /// Default range used for the range's ValueWithDefault pair; the element type's default is
        /// the enum's zero value.
        /// </summary>
        private const string DefaultRange   = "[0..1]";
        private const VariableType DefaultType = default;

        /// <summary>
        /// Текущий выводимый массив
        /// </summary>
        private ArrayVariableInfo _arrayVariable;

        /// <summary>
        /// Имя переменной массива
        /// </summary>
        public string VariableName => _arrayVariable?.NameVariable ?? string.Empty;

        /// <summary>
        /// viewModel для связи со свойствами в propertyGrid
        /// </summary>
        private ArrayVariableViewModel _viewModel;

        /// <summary>
        /// Cодержит информациию об устройстве
        /// </summary>
        private readonly DeviceDescription _deviceDescription;

        /// <summary>
        /// The setter casts with as, so only an ArrayVariableViewModel is kept in the field;
        /// raising SelectedItem lets the bound grid rebind to the new object.
        /// </summary>
        public override ICustomTypeDescriptor SelectedItem { get => _viewModel; set {_viewModel = value as ArrayVariableViewModel; OnPropertyChanged(nameof(SelectedItem));}}

        /// <summary>
        /// Сервис изменения массива
        /// </summary>
        private readonly ChangeArrayRangeService _changeArrayRangeService;

        /// <summary>
        /// Сервис изменения типа переменных массива
        /// </summary>
        private readonly ChangeArrayElementTypeService _changeArrayElementTypeService;

        /// <summary>
        /// Текущая выбранная страница, для которой происходит редактирование
        /// </summary>
        public IArrayVariableTable CurrentPage { get; set; }

        public override string Title => string.Format(Resources.SettingArray, VariableName);

        public override IEnumerable<string> GetAll()
        {
            // An array panel offers no candidate variable names, so the sequence is always empty.
            return Enumerable.Empty<string>();
        }

        /// <summary>
        /// Перезагружает панель с новыми значениями
        /// </summary>
        /// <param name="arrayVariableDecorator"> Новые данные о массиве </param>
        internal void UpdateArrayVariable(ArrayVariableInfo arrayVariableDecorator)
        {
            // Detaching from the old view model first means its later edits can no longer reach
            // the change services; removing a handler that was never attached, as on the
            // constructor's placeholder, has no effect.
            _viewModel.PropertyChanged -= OnViewModelPropertyChanged;

            _arrayVariable = arrayVariableDecorator;
            var elementType = _arrayVariable.ArrayType.ElementType;
            // Assigning through SelectedItem rather than the field also raises its change
            // notification, so the grid shows the new object.
            SelectedItem = new ArrayVariableViewModel(new ValueWithDefault<string>(_arrayVariable.ArrayType.GetRangesAsString(), DefaultRange),
                                                            new ValueWithDefault<VariableType>(elementType, DefaultType), _deviceDescription);
            // The handler is attached only after the new view model is in place, so the values it
            // was built with never trigger a service call.
            _viewModel.PropertyChanged += OnViewModelPropertyChanged;
            // Title is formatted from VariableName, so both notifications follow the store of the
            // new array.
            OnPropertyChanged(nameof(VariableName));
            OnPropertyChanged(nameof(Title));
        }

        /// <summary>
        /// Вызывает изменение типа элементов массива или изменение диапазона массива
        /// </summary>
        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(_viewModel.ElementType):
                    // The value read here is the one already stored in the view model; for Range
                    // it has passed validation, because the view model raises the event only for
                    // valid text.
                    _changeArrayElementTypeService.ChangeElementType(_arrayVariable.UniqueId, _viewModel.ElementType, CurrentPage);
                    break;
                case nameof(_viewModel.Range):
                    _changeArrayRangeService.ChangeRange(_arrayVariable.UniqueId, _viewModel.Range, CurrentPage);
                    break;
            }
        }

        internal ArrayVariableExtensionPanelPresenter(DeviceDescription deviceDescription, 
                                                    ChangeArrayRangeService changeArrayRangeService,
                                                    ChangeArrayElementTypeService changeArrayElementTypeService)
        {
            _deviceDescription = deviceDescription;
            _changeArrayRangeService = changeArrayRangeService;
            _changeArrayElementTypeService = changeArrayElementTypeService;

            _arrayVariable = null;
            _viewModel = new ArrayVariableViewModel(new ValueWithDefault<string>(DefaultRange, DefaultRange),
                                                    new ValueWithDefault<VariableType>(DefaultType, DefaultType), _deviceDescription);
        }
    }
}
