/*
 * Matches array variable descriptors that report at least one element reference. Non-array
 * descriptors never match.
 */
using Jalmenex.ProgrammableRelay;
using DomainTemplates;
using System.Linq;

namespace ProgramRelayFBD.DomainLayer.VariableDescriptors.VariableReferences.Specifications
{
    internal class ArrayVariableWithElementReferencesSpecification: ISpecification<IVariableDescriptor>
    {
        public bool IsSatisfied(IVariableDescriptor variable)
        {
            return variable is IArrayVariableInfo arrayVariableInfo && arrayVariableInfo.GetElementsReferences().Any();
        }
    }
}
