/*
 * Reads the identity of the currently open project on the UI thread and turns it into an
 * AutosaveProjectInfo for autosave.
 */
using ProgramRelayFBD.ApplicationLayer.Settings.Autosave;
using ProgramRelayFBD.DomainLayer.Project;
using System;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Settings
{
    public sealed class ProjectInfoProvider : IProjectInfoProvider
    {
        private readonly ISerializationView _serializationView;
        private readonly IUiThreadInvoker _uiThreadInvoker;

        public ProjectInfoProvider(ISerializationView serializationView, IUiThreadInvoker uiThreadInvoker)
        {
            _serializationView = serializationView ?? throw new ArgumentNullException(nameof(serializationView));
            _uiThreadInvoker = uiThreadInvoker ?? throw new ArgumentNullException(nameof(uiThreadInvoker));
        }

        public AutosaveProjectInfo? GetProjectInfo()
        {
            // Returns null when no project is opened or created, or when no project document
            // exists. The project's own document is preferred, with the serialization view as
            // fallback. A non-blank file name gives saved-project info with the path. Otherwise
            // the info carries only the document's unique id.
            return _uiThreadInvoker.Invoke(() =>
            {
                if (_serializationView.Project is not OpenedOrCreatedProject project)
                    return null;

                var projectDocument = project.Document ?? _serializationView.GetProjectDocument();

                if (projectDocument == null)
                    return null;

                if (!string.IsNullOrWhiteSpace(project.FileName))
                    return AutosaveProjectInfo.FromSavedProject(projectDocument.UniqueId, project.FileName);

                return AutosaveProjectInfo.FromUnsavedProject(projectDocument.UniqueId);
            });
        }
    }
}
