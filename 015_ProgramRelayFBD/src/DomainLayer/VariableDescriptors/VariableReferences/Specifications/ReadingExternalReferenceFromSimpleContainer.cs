/*
 * Matches variables that have at least one reference from a container whose action is Read.
 * References of any other kind are ignored.
 */
using DomainTemplates;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;
using Jalmenex.ProgrammableRelay;
using System.Linq;

namespace ProgramRelayFBD.DomainLayer.VariableDescriptors.VariableReferences.Specifications
{
    internal sealed class ReadingExternalReferenceFromSimpleContainer : ISpecification<BaseVariableInfo>
    {
        public bool IsSatisfied(BaseVariableInfo entity)
        {
            return entity.GetReferences().OfType<VariableReferenceFromContainer>().Any(item => item.ReferenceAction == ReferenceAction.Read);
        }
    }
}
