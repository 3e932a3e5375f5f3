/*
 * Edits a single Float function-block value during online debugging. The view model parses and
 * validates input through the injected float converter. Value formats the current value back to a
 * string, and GetDebugValue converts that string to bytes together with the fixation flag.
 */
using System.Windows.Forms;
using ProgramRelayFBD.ApplicationLayer.OnlineDebugging;
using ProgramRelayFBD.DomainLayer.OnlineDebugging;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Converters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineDebugging.ViewModels;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Validation;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using System.Globalization;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineDebugging.Presenters;

internal class FloatFbValuePresenter : IFbValuePresenter
{
    private readonly IChangeFbValueService _changeFbValueService;

    private readonly IFloatStringConverter _converter;

    private readonly VariableType _variableType;

    private readonly FloatFbValueViewModel _viewModel;

    public FloatFbValuePresenter(
        IChangeFbValueService changeFbValueService,
        string newValue,
        VariableType variableType,
        Element parentElement,
        IFloatStringConverter converter)
    {
        _changeFbValueService = changeFbValueService ?? throw new ArgumentNullException(nameof(changeFbValueService));
        _converter = converter ?? throw new ArgumentNullException(nameof(converter));
        _variableType = variableType;
        // The name comes from the first variable descriptor when the parent is an
        // IVariableDescriptorContainer, and is null otherwise.
        var variableName = (parentElement as IVariableDescriptorContainer)?.GetVariableDescriptors().FirstOrDefault()?.NameVariable;
        
        // The validator and the view model share one converter, so validation and parsing follow
        // the same rules.
        _viewModel = new FloatFbValueViewModel(newValue, new FloatValueValidator(_converter), _converter, variableName);
    }

    public bool IsFixedValue
    {
        get => _viewModel.IsFixed;
        set => _viewModel.IsFixed = value;
    }

    public string Value
    {
        get
        {
            // The string is formatted with the current culture, and GetDebugValue passes exactly
            // this string to VariableValueConverter.
            return _converter.ConvertToString(_viewModel.Value, CultureInfo.CurrentCulture);
        }
    }

    public bool ChangeValue(IWin32Window parent)
    {
        var dialogResult = _changeFbValueService.ShowView(_viewModel, parent);
        // A null dialog result counts as not changed.
        return dialogResult == true;
    }

    public DebugValue GetDebugValue(int stackCellIndex)
    {
        return new DebugValue(VariableValueConverter.Instance.ConvertFrom(Value, _variableType), stackCellIndex, IsFixedValue);
    }
}
