/*
 * Builds the "Project" entry of an autosave snapshot. It merges three sources into one dictionary:
 * the serializer's document store models, the current project's store model and the models of
 * modified open macros. The dictionary is then serialized into a byte array. If no matching
 * project model is available, an empty entry is returned instead and nothing is serialized.
 */
using ProgramRelayFBD.ApplicationLayer.Settings.Autosave;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Settings
{
    public sealed class ProjectSnapshotEntryProvider : IProjectSnapshotEntryProvider
    {
        private readonly IDocumentStoreModelsSerializer _documentStoreModelsSerializer;
        private readonly IDocumentModelSerializer _documentModelSerializer;
        private readonly IProjectStoreModelInfoProvider _projectStoreModelInfoProvider;
        private readonly IModifiedOpenedMacrosStoreModelsProvider _modifiedOpenedMacrosStoreModelsProvider;

        public ProjectSnapshotEntryProvider(
            IDocumentStoreModelsSerializer documentStoreModelsSerializer,
            IDocumentModelSerializer documentModelSerializer,
            IProjectStoreModelInfoProvider projectStoreModelInfoProvider,
            IModifiedOpenedMacrosStoreModelsProvider modifiedOpenedMacrosStoreModelsProvider)
        {
            _documentStoreModelsSerializer = documentStoreModelsSerializer ?? throw new ArgumentNullException(nameof(documentStoreModelsSerializer));
            _documentModelSerializer = documentModelSerializer ?? throw new ArgumentNullException(nameof(documentModelSerializer));
            _projectStoreModelInfoProvider = projectStoreModelInfoProvider ?? throw new ArgumentNullException(nameof(projectStoreModelInfoProvider));
            _modifiedOpenedMacrosStoreModelsProvider = modifiedOpenedMacrosStoreModelsProvider ?? throw new ArgumentNullException(nameof(modifiedOpenedMacrosStoreModelsProvider));
        }

        /// <summary>
        /// The null check and the synchronous gathering steps run before any task exists, so their
        /// exceptions are thrown directly rather than through the returned task.
        /// </summary>
        public Task<ProjectSnapshotEntry> GetEntryAsync(AutosaveProjectInfo projectInfo)
        {
            if (projectInfo == null)
                throw new ArgumentNullException(nameof(projectInfo));

            var projectStoreModelInfo = _projectStoreModelInfoProvider.Get(projectInfo);

            // A null result means there is no project model to capture, so a completed task with
            // the empty entry is returned.
            if (projectStoreModelInfo == null)
            {
                return Task.FromResult(CreateEmpty());
            }

            // The serializer's dictionary is then overwritten by key, first with the project model
            // and then with each macro model. For an id present in several sources the later write
            // wins, so modified open macros replace whatever was there.
            var storeModels = _documentStoreModelsSerializer.GetStoreModels();
            storeModels[projectStoreModelInfo.ProjectId] = projectStoreModelInfo.StoreModel;

            foreach (var item in _modifiedOpenedMacrosStoreModelsProvider.GetStoreModels())
            {
                storeModels[item.Key] = item.Value;
            }

            return CreateProjectEntryAsync(storeModels);
        }

        private async Task<ProjectSnapshotEntry> CreateProjectEntryAsync(
            IReadOnlyDictionary<Guid, BaseDocumentStoreModel> storeModels)
        {
            // ToArray copies the bytes out after serialization completes, so disposing the stream
            // when the method ends does not affect the returned entry.
            using var stream = new MemoryStream();

            await _documentModelSerializer
                .SerializeToStream(storeModels, stream)
                .ConfigureAwait(false);

            return new ProjectSnapshotEntry(
                "Project",
                stream.ToArray(),
                isEmpty: false);
        }

        private static ProjectSnapshotEntry CreateEmpty()
        {
            // The empty entry keeps the "Project" name but carries no bytes and is flagged empty.
            return new ProjectSnapshotEntry(
                "Project",
                ReadOnlyMemory<byte>.Empty,
                isEmpty: true);
        }
    }
}
