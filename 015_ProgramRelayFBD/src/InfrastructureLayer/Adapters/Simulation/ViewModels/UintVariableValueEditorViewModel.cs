/*
 * Edits an unsigned integer. The initial value is parsed directly, and later input is parsed only
 * after the base validator accepts it.
 */
using ProgramRelayFBD.InfrastructureLayer.Adapters.Validation;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Simulation.ViewModels;

internal sealed class UintVariableValueEditorViewModel : VariableValueEditorViewModel
{
    private uint _value;

    public UintVariableValueEditorViewModel(
        IValueValidator validator,
        object value) : base(validator)
    {
        // uint.Parse throws for negative, out-of-range or non-numeric text.
        _value = uint.Parse(value.ToString() ?? "0");
        UserInput = value.ToString();
    }

    public override object Value => _value;

    protected override void UpdateValueByParsing(string value)
    {
        _value = uint.Parse(value);
    }
}
