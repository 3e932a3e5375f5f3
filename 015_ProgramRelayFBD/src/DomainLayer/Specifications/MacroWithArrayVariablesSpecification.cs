/*
 * Specification satisfied when a macro or any of its internal macroes has a variable that its
 * variable manager reports as an array or an array element. Checking stops at the first match.
 */
using DomainTemplates;
using ProgramRelayFBD.Macroes;
using System.Linq;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.Specifications;

internal sealed class MacroWithArrayVariablesSpecification : ISpecification<Macro>
{
    public bool IsSatisfied(Macro macro)
    {
        return HasArrayVariables(macro) || macro.GetInternalMacroes().Any(HasArrayVariables);
    }

    private static bool HasArrayVariables(Macro macro)
    {
       return macro.ManagerInfoVariables.GetVariables(variable => variable is IArrayElementVariableInfo or IArrayVariableInfo).Any();
    }
}
