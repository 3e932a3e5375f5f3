/*
 * Resolves a dynamic pin's VariableType by taking the one match whose Value equals the parameter
 * value, ignoring case, and parsing its ToType as a VariableType name, also case-insensitively.
 */
namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements.DynamicElements;

using System.Linq;
using Jalmenex.General;
using Jalmenex.ProgrammableRelay;

/// <summary>
/// Определяет тип пина динамического элемента исходя из текущего типа данных.
/// </summary>
internal sealed class GetPinTypeService
{

    public VariableType GetByParameterValue(string value, VariableTypeExtension dependencyOnParameter)
    {
        // Single throws when no match or several matches have the value.
        var match = dependencyOnParameter.Matches.Single(m => string.Equals(m.Value, value, System.StringComparison.InvariantCultureIgnoreCase));
        // A ToType that does not parse raises NotSupportedException naming that type.
        if (!System.Enum.TryParse(match.ToType, true, out VariableType type))
            throw new System.NotSupportedException(string.Format(Properties.Resources.NotSupportedDynamicInputType, match.ToType));
        return type;
    }
}
