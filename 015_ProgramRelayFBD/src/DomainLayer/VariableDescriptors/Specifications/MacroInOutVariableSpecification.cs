/*
 * Matches macro input and output variables: plain macro variables, macro arrays, and single
 * elements of macro arrays. It is stateless, so one shared Instance behind a private constructor
 * serves all callers.
 */
using ProgramRelayFBD.Models;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications
{
    public sealed class MacroInOutVariableSpecification : ISpecification<BaseVariableInfo>
    {
        private MacroInOutVariableSpecification()
        {
        }

        public bool IsSatisfied(BaseVariableInfo variableInfo)
        {
            return variableInfo is MacroVariableInfo || variableInfo is MacroArrayVariableInfo || variableInfo is MacroArrayElementVariableInfo;
        }

        public static ISpecification<BaseVariableInfo> Instance { get; } = new MacroInOutVariableSpecification();
    }
}
