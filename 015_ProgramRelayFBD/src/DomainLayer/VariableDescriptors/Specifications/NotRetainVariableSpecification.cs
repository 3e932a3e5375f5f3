/*
 * Matches every variable whose IsRetain is false. It is stateless, so the private constructor
 * leaves Instance as the only object.
 */
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications
{
    public sealed class NotRetainVariableSpecification : ISpecification<BaseVariableInfo>
    {
        private NotRetainVariableSpecification()
        {
        }

        public bool IsSatisfied(BaseVariableInfo entity)
        {
            return !entity.IsRetain;
        }

        public static ISpecification<BaseVariableInfo> Instance { get; } = new NotRetainVariableSpecification();
    }
}
