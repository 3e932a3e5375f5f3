/*
 * Matches any descriptor with at least one reference of any kind. It is stateless and is shared
 * through the internal Instance.
 */
using DomainTemplates;
using Jalmenex.ProgrammableRelay;
using System.Linq;

namespace ProgramRelayFBD.DomainLayer.VariableDescriptors.VariableReferences.Specifications
{
    internal sealed class VariableWithAnyReferenceSpecification : ISpecification<IVariableDescriptor>
    {
        private VariableWithAnyReferenceSpecification()
        {
        }

        public bool IsSatisfied(IVariableDescriptor entity)
        {
            return entity.GetReferences().Any();
        }

        internal static ISpecification<IVariableDescriptor> Instance { get; } = new VariableWithAnyReferenceSpecification();
    }
}
