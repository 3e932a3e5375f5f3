/*
 * IsSatisfied throws NotImplementedException for any entity, so evaluating this specification
 * never returns a result.
 */
using DomainTemplates;
using System;

namespace ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications
{
    public sealed class LinkFromLogicContainerAsSimpleSpecification : ISpecification<BaseVariableInfo>
    {
        public bool IsSatisfied(BaseVariableInfo entity)
        {
            throw new NotImplementedException();
        }
    }
}
