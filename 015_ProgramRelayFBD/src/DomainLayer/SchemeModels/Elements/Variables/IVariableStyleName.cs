/*
 * Provides the style name used for a variable.
 */
namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Variables;

public interface IVariableStyleName
{
    string GetVariableStyle();
}
