/*
 * Edits a single Bool function-block value during online debugging. It builds a view model from
 * the incoming "1"/"0" string and shows it through the change service. It reports the result as
 * "1" or "0" again, and GetDebugValue packs those bytes with the fixation flag.
 */
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.OnlineDebugging;
using ProgramRelayFBD.DomainLayer.OnlineDebugging;
using ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineDebugging.ViewModels;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineDebugging.Presenters;

internal class BoolFbValuePresenter : IFbValuePresenter
{
    private const string TrueStringValue = "1";

    private const string FalseStringValue = "0";

    private readonly IChangeFbValueService _changeFbValueService;

    private readonly VariableType _variableType;

    private readonly BoolFbValueViewModel _viewModel;

    public BoolFbValuePresenter(
        IChangeFbValueService changeFbValueService,
        string newValue,
        VariableType variableType,
        Element parentElement)
    {
        _changeFbValueService = changeFbValueService ?? throw new ArgumentNullException(nameof(changeFbValueService));
        _variableType = variableType;
        // The name comes from the first variable descriptor when the parent is an
        // IVariableDescriptorContainer, and is null otherwise.
        var variableName = (parentElement as IVariableDescriptorContainer)?.GetVariableDescriptors().FirstOrDefault()?.NameVariable;
        // Only the exact string "1" counts as true. Any other input, including null, starts as
        // false.
        _viewModel = new BoolFbValueViewModel(newValue == TrueStringValue, variableName);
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
            if (!_viewModel.Value)
            {
                return FalseStringValue;
            }

            return TrueStringValue;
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
        // The "1"/"0" string is converted to bytes of _variableType. The stack cell index is
        // passed through unchanged.
        return new DebugValue(VariableValueConverter.Instance.ConvertFrom(Value, _variableType), stackCellIndex, IsFixedValue);
    }
}
