/*
 * Tests whether the type given at construction can be cast to a variable's type, using
 * VariableTypeCast.Check with the given type first.
 */
using System.Diagnostics.CodeAnalysis;
using Jalmenex.ProgrammableRelay;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications
{
    [SuppressMessage("ReSharper", "EntityFramework.UnsupportedServerSideFunctionCall")]
    public sealed class ToVariableTypeCastSpecification : ISpecification<BaseVariableInfo>
    {
        private readonly VariableType _variableType;
        
        public ToVariableTypeCastSpecification(VariableType fromType)
        {
            _variableType = fromType;
        }

        public bool IsSatisfied(BaseVariableInfo entity)
        {
            // A network variable typed UnsignedInteger is checked as UnsignedInteger16. Arrays
            // skip this substitution and use their element type.
            VariableType variableType = entity is NetworkVariableInfo && entity.TypeVariable == VariableType.UnsignedInteger ? VariableType.UnsignedInteger16 : entity.TypeVariable;
            
            if (entity is IArrayVariableInfo arrayVariable)
            {
                return VariableTypeCast.Check(_variableType, arrayVariable.ArrayType.ElementType);
            }

            return VariableTypeCast.Check(_variableType, variableType);
        }
    }
}
