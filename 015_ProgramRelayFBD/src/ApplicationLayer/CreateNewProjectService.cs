/*
 * Builds a new project document from a device description and makes it the only open scheme
 * document. The six repositories and loaders given to the constructor stay fixed, while the
 * presenter, command processor, collection and import service come with each call.
 * CreateByDeviceDescription works in a set order. The factory builds the document, the update
 * service is attached, the scheme collection is cleared and refilled, and a project tab is opened.
 * Then the undo history is reset, and system libraries go to the ST context only for devices that
 * pass the ST support check.
 */
using CommandProcessor;
using Nevron.Diagram;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using STContext.Messages;
using STContext.Messages.Commands;
using ProgramRelayFBD.ApplicationLayer.Importing;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.ST;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.Project;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.Properties;
using System;
using System.Linq;
using ProgramRelayFBD.ApplicationLayer.ST.BoundaryObjects;

namespace ProgramRelayFBD.ApplicationLayer
{
    public sealed class CreateNewProjectService : ICreateNewProjectService
    {
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;
        private readonly IDescriptionItemRepository _descriptionItemRepository;
        private readonly IContainerTemplateRepository _containerTemplateRepository;
        private readonly ISystemFunctionBlockSourceLoader _systemFunctionBlockLoader;
        private readonly ISystemFunctionSourceLoader _standardFunctionSourceLoader;
        private readonly ITruncateNameToMaxLengthService _truncateNameToMaxLengthService;

        public CreateNewProjectService(
            IProjectSettingsModelRepository projectSettingsModelRepository,
            IDescriptionItemRepository descriptionItemRepository,
            IContainerTemplateRepository containerTemplateRepository,
            ISystemFunctionBlockSourceLoader systemFunctionBlockLoader,
            ISystemFunctionSourceLoader standardFunctionSourceLoader,
            ITruncateNameToMaxLengthService truncateNameToMaxLengthService)
        {
            // Each dependency is checked here, so a null argument fails at construction with
            // ArgumentNullException instead of later inside CreateByDeviceDescription.
            _projectSettingsModelRepo = projectSettingsModelRepository ?? throw new ArgumentNullException(nameof(projectSettingsModelRepository));
            _descriptionItemRepository = descriptionItemRepository ?? throw new ArgumentNullException(nameof(descriptionItemRepository));
            _containerTemplateRepository = containerTemplateRepository ?? throw new ArgumentNullException(nameof(containerTemplateRepository));
            _systemFunctionBlockLoader = systemFunctionBlockLoader ?? throw new ArgumentNullException(nameof(systemFunctionBlockLoader));
            _standardFunctionSourceLoader = standardFunctionSourceLoader ?? throw new ArgumentNullException(nameof(standardFunctionSourceLoader));
            _truncateNameToMaxLengthService = truncateNameToMaxLengthService ?? throw new ArgumentNullException(nameof(truncateNameToMaxLengthService));
        }

        /// <summary>
        /// The per-call arguments are not null-checked; a null presenter or scheme collection fails
        /// with NullReferenceException at its first use.
        /// </summary>
        public OpenedOrCreatedProject CreateByDeviceDescription(DeviceDescription deviceDescription,
            IMainPresenter mainPresenter, INetworkDevicesInfo networkDevicesInfo, ICommandProcessor stContextProcessor,
            IUpdateUserProgramService updateUserProgram, ISchemeDocumentCollection schemeDocumentCollection,
            IImportComponentToProject importComponentToProjectService)
        {
            var doc = ProjectFactory.Create(deviceDescription, networkDevicesInfo, importComponentToProjectService,
                _containerTemplateRepository, _descriptionItemRepository, _projectSettingsModelRepo,
                _truncateNameToMaxLengthService);

            // The update service is attached before the document is added to the collection and
            // shown in a tab.
            doc.SetUpdateProgramService(updateUserProgram);

            // Clearing first leaves the new document as the only entry, so documents from any
            // previously open project are dropped from the collection.
            schemeDocumentCollection.ClearSchemeDocumentCollection();
            schemeDocumentCollection.AddDocumentToSchemeCollection(doc);
            mainPresenter.AddTabOfProjectDocument(doc, Resources.TitleProject, true);

            // The history manager is looked up as a service of the document. If the document has
            // none, InvalidOperationException is thrown after the tab has already been added.
            if (!(doc.GetServiceOfType(typeof(HistoryManager)) is HistoryManager hm))
            {
                throw new InvalidOperationException(string.Format(Jalmenex.ExternalInterfaces.Properties.Resources.ServiceNotFound, nameof(HistoryManager)));
            }

            // Reset runs after the document is built and shown, so whatever the history holds from
            // that setup is cleared before editing starts.
            hm.Reset();

            // Devices that fail the ST support check skip this step. Otherwise the command carries
            // two empty user source sets and the translated system sources, and a failed command
            // is turned into an exception.
            if (StSupportedSpecification.Instance.IsSatisfied(deviceDescription))
            {
                // подгружаем системные библиотеки
                stContextProcessor.Handle(new InitializeProgramCommand(Enumerable.Empty<UserSourceDocument>(),
                    Enumerable.Empty<UserSourceDocument>(), _systemFunctionBlockLoader.LoadAll().Select(StContextTranslator.To), _standardFunctionSourceLoader.LoadAll().Select(StContextTranslator.To)))
                    .ThrowIfCommandExecutedWithException();
            }

            return OpenedOrCreatedProject.CreateNewProject(doc);
        }
    }
}
