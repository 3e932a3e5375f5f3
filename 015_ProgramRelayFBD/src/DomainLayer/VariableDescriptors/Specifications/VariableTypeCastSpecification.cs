/*
 * Specification satisfied by variables whose type VariableTypeCast.Check accepts for casting to
 * the target type given to the constructor.
 */
namespace ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications
{
    using DomainTemplates;
    using Jalmenex.ProgrammableRelay;

    public sealed class VariableTypeCastSpecification: ISpecification<BaseVariableInfo>
    {
        private readonly VariableType _variableType;

        public VariableTypeCastSpecification(VariableType toVariableType)
        {
            _variableType = toVariableType;
        }

        public bool IsSatisfied(BaseVariableInfo entity)
        {
            return VariableTypeCast.Check(entity.TypeVariable, _variableType);
        }
    }
}
