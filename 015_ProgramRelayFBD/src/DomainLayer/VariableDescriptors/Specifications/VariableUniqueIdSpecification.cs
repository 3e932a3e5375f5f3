/*
 * Matches the single variable whose UniqueId equals the id given at construction.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications
{
    [SuppressMessage("ReSharper", "EntityFramework.UnsupportedServerSideFunctionCall")]
    internal sealed class VariableUniqueIdSpecification : ISpecification<BaseVariableInfo>
    {
        private readonly Guid _variableUniqueId;

        public VariableUniqueIdSpecification(Guid variableUniqueId)
        {
            _variableUniqueId = variableUniqueId;
        }

        public bool IsSatisfied(BaseVariableInfo entity)
        {
            // Equals(object, object) boxes both Guids but still compares them by value, so two
            // distinct boxes with the same id match.
            return Equals(_variableUniqueId, entity.UniqueId);
        }
    }
}
