using System;
using System.Windows.Forms;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Validation;
using ProgramRelayFBD.ApplicationLayer.OnlineDebugging;
using ProgramRelayFBD.DomainLayer.OnlineDebugging;
using ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineDebugging.ViewModels;
using Jalmenex.ProgrammableRelay;
using System.Linq;
using VariableValueConverter = Jalmenex.ProgrammableRelay.VariableValueConverter;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineDebugging.Presenters;

/// <summary>
/// Представитель значения FB-элемента типа "беззнаковое целое число" (UINT).
/// </summary>
internal class UintFbValuePresenter : IFbValuePresenter
{
    /// <summary>
    /// Форма редактирования значения FB-элемента в режиме онлайн-отладки.
    /// </summary>
    private readonly IChangeFbValueService _changeFbValueService;
    /// <summary>
    /// Тип значения FB-элемента.
    /// </summary>
    private readonly VariableType _variableType;
    /// <summary>
    /// Модель представления значения FB-элемента.
    /// </summary>
    private readonly UintFbValueViewModel _viewModel;
    /// <summary>
    /// Конструктор.
    /// </summary>
    public UintFbValuePresenter(IChangeFbValueService changeFbValueService, string newValue, VariableType variableType, Element parentElement)
    {
        _changeFbValueService = changeFbValueService ?? throw new ArgumentNullException(nameof(changeFbValueService));
        _variableType = variableType;
        // Takes the name of the first descriptor; a container without descriptors or a
        // non-container parent yields a null name.
        var variableName =
            (parentElement as IVariableDescriptorContainer)?.GetVariableDescriptors().FirstOrDefault()
                ?.NameVariable;
        _viewModel = new UintFbValueViewModel(newValue, new UintValueValidator(), variableName);
    }
    /// <summary>
    /// Является ли значение FB-элемента фиксированным.
    /// </summary>
    public bool IsFixedValue
    {
        get => _viewModel.IsFixed;
        set => _viewModel.IsFixed = value;
    }
    public string Value => _viewModel.Value.ToString();
    /// <summary>
    /// Показывает модальную форму для изменения значения FB-элемента.
    /// Синхронизирует состояние режима отладки в соответствии результатом выбора.
    /// </summary>
    /// <param name="parent">Родительская форма.</param>
    /// <returns><see langword="true"/>, если было внесены изменения; иначе <see langword="false"/>.</returns>
    public bool ChangeValue(IWin32Window parent)
    {
        return _changeFbValueService.ShowView(_viewModel, parent) == true;
    }
    /// <summary>
    /// Возвращает debug-значение UINT-элемента для сохранения на диск.
    /// </summary>
    /// <returns>Debug-значение UINT-элемента.</returns>
    public DebugValue GetDebugValue(int stackCellIndex)
    {
        // The shown string is converted back to device bytes using the element's variable type.
        return new DebugValue(VariableValueConverter.Instance.ConvertFrom(Value, _variableType), stackCellIndex,
            IsFixedValue);
    }
}
