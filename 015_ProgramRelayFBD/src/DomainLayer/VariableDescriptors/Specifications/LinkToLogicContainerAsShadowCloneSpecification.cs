/*
 * IsSatisfied throws NotImplementedException for any entity, so evaluating this specification
 * never returns a result.
 */
using DomainTemplates;
using System;

namespace ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications
{
    public sealed class LinkToLogicContainerAsShadowCloneSpecification : ISpecification<BaseVariableInfo>
    {
        public bool IsSatisfied(BaseVariableInfo entity)
        {
            throw new NotImplementedException();
        }
    }
}
