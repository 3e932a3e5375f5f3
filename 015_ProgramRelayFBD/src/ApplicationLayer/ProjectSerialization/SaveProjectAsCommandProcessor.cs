/*
 * Decides whether a save needs a new file and asks for one through the save dialog when it does.
 * The writing itself is handed to the wrapped save processor, always in the JSON format. Only
 * after that awaited save returns without throwing does a new-file save switch the main view to
 * the new project object, carry over its change registration and reapply the autosave settings. A
 * save that throws leaves the view on the old project.
 */
using System;
using System.Threading.Tasks;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer.Settings.Autosave;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Project;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization
{
    /// <summary>
    /// Saves the project in the JSON format: a new project or "save as" asks for the file first.
    /// The project then lives in that file, and autosave follows it.
    /// </summary>
    public sealed class SaveProjectAsCommandProcessor : ISaveProjectCommandProcessor
    {
        /// <summary>
        /// Used twice in the dialog filter: once in the visible description and once as the pattern
        /// of files the dialog lists.
        /// </summary>
        private const string ProjectFileExtension = ".owle";

        private readonly IShowSaveFileDialog _showSaveFileDialog;
        private readonly ISerializationView _mainView;
        private readonly IAutosaveActivationService _autosaveActivationService;
        private readonly IProjectContext _projectContext;
        private readonly Func<IShowingMessage> _showingMessageFactory;
        /// <summary>
        /// The wrapped processor that writes the file; this class only picks the target file and
        /// updates the view around that write.
        /// </summary>
        private readonly ISaveProjectCommandProcessor _serializeProjectCommandProcessor;

        public SaveProjectAsCommandProcessor(IShowSaveFileDialog showSaveFileDialog,
            ISerializationView mainView,
            IAutosaveActivationService autosaveActivationService,
            IProjectContext projectContext,
            Func<IShowingMessage> showingMessageFactory,
            ISaveProjectCommandProcessor serializeProjectCommandProcessor)
        {
            _showSaveFileDialog = showSaveFileDialog ?? throw new ArgumentNullException(nameof(showSaveFileDialog));
            _mainView = mainView ?? throw new ArgumentNullException(nameof(mainView));
            _autosaveActivationService = autosaveActivationService ?? throw new ArgumentNullException(nameof(autosaveActivationService));
            _projectContext = projectContext ?? throw new ArgumentNullException(nameof(projectContext));
            _showingMessageFactory = showingMessageFactory ?? throw new ArgumentNullException(nameof(showingMessageFactory));
            _serializeProjectCommandProcessor = serializeProjectCommandProcessor ?? throw new ArgumentNullException(nameof(serializeProjectCommandProcessor));
        }

        /// <summary>
        /// A cancelled dialog ends the save with OperationCanceledException.
        /// </summary>
        public async Task Handle(SaveProjectCommand command)
        {
            var project = command.Project;
            var fileName = project.FileName;
            // A new file is chosen for an explicit save-as, for a project never saved, and for a
            // project held in another format, so a project loaded from a non-JSON file is never
            // written as JSON under its old name.
            var isNewFile = command.SaveAs || string.IsNullOrEmpty(fileName) || command.Format != StorageFormat.Json;
            if (isNewFile)
            {
                // An empty or null name from the dialog is treated as cancellation.
                fileName = _showSaveFileDialog.Show(Resources.String29, Resources.String14 + " (*" + ProjectFileExtension + ")|*" + ProjectFileExtension, 1, _mainView.Window);
                if (string.IsNullOrEmpty(fileName))
                {
                    throw new OperationCanceledException();
                }
                // The new project object is bound to the chosen file but keeps the same drawing
                // document, so the scheme in memory is unchanged.
                project = OpenedOrCreatedProject.FromFileName(fileName, project.Document);
            }

            // The command is rebuilt with the possibly new project and forced to JSON, so the
            // inner processor sees the chosen file even when the command named another format.
            await _serializeProjectCommandProcessor.Handle(command.ChangeProject(project, StorageFormat.Json)).WithAggregatedExceptions();

            // Re-saving into the existing JSON file needs no change to the view or to autosave.
            if (!isNewFile)
            {
                return;
            }
            // The registration of the project's changes moves to the project under its new file.
            if (_mainView.Project is OpenedOrCreatedProject openedProject && openedProject.ProjectModifiedEventRegistered != null)
            {
                project.ProjectModifiedEventRegistered = openedProject.ProjectModifiedEventRegistered;
            }
            _mainView.Project = project;
            // Autosave is reconfigured after the view switch, so it follows the project the view
            // now holds; each call creates a new message presenter from the factory.
            _autosaveActivationService.ApplyCurrentSettings(_projectContext, _showingMessageFactory());
        }
    }
}
