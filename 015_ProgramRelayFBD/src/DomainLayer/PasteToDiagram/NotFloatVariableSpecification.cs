/*
 * Rejects variables of type Float and accepts every other variable type, whatever the device.
 */
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.PasteToDiagram
{
    internal sealed class NotFloatVariableSpecification : DomainTemplates.ISpecification<BaseVariableInfo>
    {
        public bool IsSatisfied(BaseVariableInfo entity)
        {
            return entity.TypeVariable != VariableType.Float;
        }
    }
}
