/*
 * IsSatisfied throws NotImplementedException for any entity, so evaluating this specification
 * never returns a result.
 */
using System;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications
{
    public sealed class LinkToLogicContainerAsSimpleWithParamSpecification : ISpecification<BaseVariableInfo>
    {
        public bool IsSatisfied(BaseVariableInfo entity)
        {
            throw new NotImplementedException();
        }
    }
}
