/*
 * One row of a boolean array editor: the element's name and type text plus a settable Value whose
 * setter raises no change notification.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Simulation.ViewModels;

internal class BooleanArrayVariableEditorRowViewModel : MVP.BaseViewModel
{
    public string ElementName { get; }
    public bool Value { get; set; }
    public string VariableType { get; }


    public BooleanArrayVariableEditorRowViewModel(string elementName, string variableType, bool value)
    {
        ElementName = elementName;
        VariableType = variableType;
        Value = value;
    }
}
