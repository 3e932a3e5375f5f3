/*
 * Matches variables whose first reference from a slave device points to a poll parameter. A null
 * entity or one with no such reference returns false.
 */
using DomainTemplates;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References.Master;

namespace ProgramRelayFBD.DomainLayer.VariableDescriptors.VariableReferences.Specifications
{
    [SuppressMessage("ReSharper", "EntityFramework.UnsupportedServerSideFunctionCall")]
    internal sealed class VariableWithReferenceFromPollParameterSpecification : ISpecification<BaseVariableInfo>
    {
        public bool IsSatisfied(BaseVariableInfo entity)
        {
            if (entity == null || !entity.GetReferences().OfType<VariableReferenceFromSlaveDevice>().Any())
            {
                return false;
            }

            // Only the first slave-device reference decides the result. Any later references of
            // that kind are not examined.
            return entity.GetReferences().OfType<VariableReferenceFromSlaveDevice>().First().IsReferenceToPollParameter();
        }
    }
}
