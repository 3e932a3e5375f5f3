/*
 * Matches entities that are instances of TVariable or of a type derived from it.
 */
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications
{
    internal sealed class VariableOfTypeSpecification<TVariable> : ISpecification<BaseVariableInfo>
        where TVariable : BaseVariableInfo
    {
        public bool IsSatisfied(BaseVariableInfo entity)
        {
            return entity is TVariable;
        }
    }
}
