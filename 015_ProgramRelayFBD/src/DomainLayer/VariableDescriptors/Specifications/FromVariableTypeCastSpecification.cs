/*
 * Tests whether a variable's type can be cast to the target type given at construction, using
 * VariableTypeCast.Check with the variable's type first.
 */
using System.Diagnostics.CodeAnalysis;
using Jalmenex.ProgrammableRelay;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications
{
    [SuppressMessage("ReSharper", "EntityFramework.UnsupportedServerSideFunctionCall")]
    public sealed class FromVariableTypeCastSpecification : ISpecification<BaseVariableInfo>
    {
        private readonly VariableType _variableType;
        
        public FromVariableTypeCastSpecification(VariableType toVariableType)
        {
            _variableType = toVariableType;
        }

        public bool IsSatisfied(BaseVariableInfo entity)
        {
            // For arrays, the element type is tested instead of the variable's own type.
            if (entity is IArrayVariableInfo arrayVariable)
            {
                return VariableTypeCast.Check(arrayVariable.ArrayType.ElementType, _variableType);
            }
            return VariableTypeCast.Check(entity.TypeVariable, _variableType);
        }
    }
}
