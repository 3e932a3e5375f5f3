/*
 * Immutable pair of a project's unique id and its store model. Construction rejects a null store
 * model but accepts any Guid, including Guid.Empty.
 */
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;
using System;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Settings
{
    public sealed class ProjectStoreModelInfo
    {
        public ProjectStoreModelInfo(
            Guid projectId,
            ProjectDocumentStoreModel storeModel)
        {
            ProjectId = projectId;
            StoreModel = storeModel ?? throw new ArgumentNullException(nameof(storeModel));
        }

        public Guid ProjectId { get; }

        public ProjectDocumentStoreModel StoreModel { get; }
    }
}
