/*
 * Matches variables that have at least one reference for which IsExternal is true. A variable with
 * no references does not match.
 */
using System.Diagnostics.CodeAnalysis;
using Jalmenex.ProgrammableRelay;
using System.Linq;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.VariableDescriptors.VariableReferences.Specifications
{
    [SuppressMessage("ReSharper", "EntityFramework.UnsupportedServerSideFunctionCall")]
    public sealed class VariableWithAnyExternalReferences : ISpecification<BaseVariableInfo>
    {
        public bool IsSatisfied(BaseVariableInfo entity)
        {
            return entity.GetReferences().Any(item => item.IsExternal());
        }
    }
}
