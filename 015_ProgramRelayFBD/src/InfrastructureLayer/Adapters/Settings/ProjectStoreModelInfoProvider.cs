/*
 * Produces a store model for the currently open project, but only while that project is still the
 * one described by a given AutosaveProjectInfo. Get runs the whole check and capture on the UI
 * thread through IUiThreadInvoker. The project's document id and file path are compared with the
 * info, and a mismatch at any step yields null. When all match, a document snapshot is converted
 * into a ProjectDocumentStoreModel together with the active layer's elements, connectors and text
 * shapes.
 */
using Nevron.Diagram;
using ProgramRelayFBD.ApplicationLayer.Settings.Autosave;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Entities.Elements;
using ProgramRelayFBD.DomainLayer.Project;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;
using System;
using System.Linq;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Settings
{
    public sealed class ProjectStoreModelInfoProvider : IProjectStoreModelInfoProvider
    {
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepository;
        private readonly IVariableUniqueIdModificatorSerializer _variableUniqueIdModificatorSerializer;
        private readonly ISerializationView _serializationView;
        private readonly IUiThreadInvoker _uiThreadInvoker;

        public ProjectStoreModelInfoProvider(
            IProjectSettingsModelRepository projectSettingsModelRepository,
            IVariableUniqueIdModificatorSerializer variableUniqueIdModificatorSerializer,
            ISerializationView serializationView,
            IUiThreadInvoker uiThreadInvoker)
        {
            _projectSettingsModelRepository = projectSettingsModelRepository ??
                                              throw new ArgumentNullException(nameof(projectSettingsModelRepository));
            _variableUniqueIdModificatorSerializer = variableUniqueIdModificatorSerializer ??
                                                     throw new ArgumentNullException(nameof(variableUniqueIdModificatorSerializer));
            _serializationView = serializationView ?? throw new ArgumentNullException(nameof(serializationView));
            _uiThreadInvoker = uiThreadInvoker ?? throw new ArgumentNullException(nameof(uiThreadInvoker));
        }

        public ProjectStoreModelInfo? Get(AutosaveProjectInfo projectInfo)
        {
            if (projectInfo == null)
                throw new ArgumentNullException(nameof(projectInfo));

            // The null check runs on the calling thread before marshalling, so a null info throws
            // without touching the UI thread.
            return _uiThreadInvoker.Invoke(() => GetCurrentProjectStoreModel(projectInfo));
        }

        private ProjectStoreModelInfo? GetCurrentProjectStoreModel(AutosaveProjectInfo projectInfo)
        {
            // Each of these checks can return null: no opened or created project, no project
            // document, a different document id, or a changed file state. A project that was
            // closed, replaced or saved elsewhere after the info was read therefore produces
            // nothing.
            if (_serializationView.Project is not OpenedOrCreatedProject openedProject)
                return null;

            // The project's own document is preferred; the serialization view is asked only when
            // the project has none.
            var projectDocument = openedProject.Document ?? _serializationView.GetProjectDocument();

            if (projectDocument == null)
                return null;

            if (projectDocument.UniqueId != projectInfo.ProjectId)
                return null;

            if (!ProjectFileStateMatches(openedProject.FileName, projectInfo))
                return null;

            return new ProjectStoreModelInfo(
                projectDocument.UniqueId,
                CreateStoreModel(projectDocument));
        }

        private static bool ProjectFileStateMatches(
            string? currentProjectFilePath,
            AutosaveProjectInfo projectInfo)
        {
            // Info without a file path matches only a project whose name is still blank, so a
            // project saved since then no longer matches. With a path, case is ignored: info
            // Plant.prj matches a current plant.PRJ, but any other path does not.
            if (!projectInfo.HasFilePath)
                return string.IsNullOrWhiteSpace(currentProjectFilePath);

            return string.Equals(
                currentProjectFilePath,
                projectInfo.FilePath,
                StringComparison.OrdinalIgnoreCase);
        }

        private ProjectDocumentStoreModel CreateStoreModel(DrawingDocument project)
        {
            // Only the active layer is read. The settings repository and the variable id
            // serializer are handed on to From for the conversion.
            var elements = project.ActiveLayer.Nodes.OfType<Element>().ToList();
            var connectors = project.ActiveLayer.Nodes.OfType<Connector>().ToList();
            var texts = project.ActiveLayer.Nodes.OfType<NTextShape>().ToList();

            return ProjectDocumentStoreModel.From(
                project.CreateSnapshot(null),
                elements,
                connectors,
                texts,
                _projectSettingsModelRepository,
                _variableUniqueIdModificatorSerializer);
        }
    }
}
