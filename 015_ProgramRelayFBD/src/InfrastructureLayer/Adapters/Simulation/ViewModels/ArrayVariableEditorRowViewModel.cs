/*
 * Immutable row data for an array editor: an element's name and type text, paired with the value
 * editor that handles that element's input and validation.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Simulation.ViewModels;

internal class ArrayVariableEditorRowViewModel : MVP.BaseViewModel
{
    public string ElementName { get; }
    public VariableValueEditorViewModel ValueEditorViewModel { get; }
    public string VariableType { get; }

    public ArrayVariableEditorRowViewModel(
        string arrayElementName,
        string variableType,
        VariableValueEditorViewModel valueEditorViewModel)
    {
        ElementName = arrayElementName;
        VariableType = variableType;
        ValueEditorViewModel = valueEditorViewModel;
    }
}
