/*
 * Matches variables whose OwnerUniqueId equals the project document id given at construction,
 * comparing the Guids by value.
 */
using System;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.VariableDescriptors
{
    internal sealed class VariableBelongsToProjectDocumentSpecification : ISpecification<BaseVariableInfo>
    {
        private readonly Guid _projectDocumentUniqueId;

        public VariableBelongsToProjectDocumentSpecification(Guid projectDocumentUniqueId)
        {
            _projectDocumentUniqueId = projectDocumentUniqueId;
        }

        public bool IsSatisfied(BaseVariableInfo entity)
        {
            return Equals(entity.OwnerUniqueId, _projectDocumentUniqueId);
        }
    }
}
