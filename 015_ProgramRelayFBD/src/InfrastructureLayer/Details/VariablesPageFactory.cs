/*
 * Builds the variable-table pages of the editor, each a view paired with a presenter, for network,
 * remote-device, RAM, service, input and output variables. The constructor validates its main
 * dependencies and assembles the variable-editing services once, all over the document's
 * ManagerInfoVariables, so every page made by one factory shares them. Network, remote and RAM
 * pages look up their saved VariablesPageConfig by page name in the configuration list given at
 * construction. When no entry matches, they fall back to a fresh default config. Service, input
 * and output pages are read-only views built from the document's variable descriptors.
 */
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.VariablesTable;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable;
using ProgramRelayFBD.Views;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using CommandProcessor;
using ProgramRelayFBD.Annotations;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.Helper;
using ProgramRelayFBD.Presenters;
using ProgramRelayFBD.PresentationLayer.Presenters;
using Jalmenex.InterfaceLora.Infrastructure.Adapters;
using ProgramRelayFBD.ApplicationLayer.ProjectSession;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.Models;

namespace ProgramRelayFBD.InfrastructureLayer.Details
{
    public sealed class VariablesPageFactory : IVariablePageFactory
    {
        private readonly DrawingDocument _document;
        private readonly IVariableReferenceService _variableReferenceService;
        private readonly List<VariablesPageConfig> _pagesConfig;
        private readonly IMappingParameterRepository _mappingParameterRepository;
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;
        private readonly IVariableInfoDecoratorFactory _variableInfoDecoratorFactory;
        private readonly IStructuredTextFileReader _textFileReader;
        private readonly IShowingMessage _showMessageService;
        private readonly ITruncateNameToMaxLengthService _truncateNameToMaxLengthService;
        private readonly IImportNetworkVariablesFromCsvFileServiceFactory _importNetworkVariablesFromCsvFileServiceFactory;
        private readonly IDuplicateVariableService _duplicateVariableService;
        
        internal VariablesPageFactory([NotNull] DrawingDocument document,
            [NotNull] IVariableReferenceService variableReferenceService,
            IEnumerable<VariablesPageConfig> pagesConfig,
            [NotNull] IMappingParameterRepository mappingParameterRepository,
            [NotNull] IProjectSettingsModelRepository
                projectSettingsModelRepo, 
            IStructuredTextFileReader textFileReader,
            [NotNull] IShowingMessage showMessageService, 
            ITruncateNameToMaxLengthService truncateNameToMaxLengthService,
            IImportNetworkVariablesFromCsvFileServiceFactory importNetworkVariablesFromCsvFileServiceFactory)
        {
            _document = document ?? throw new ArgumentNullException(nameof(document));
            _variableReferenceService = variableReferenceService ?? throw new ArgumentNullException(nameof(variableReferenceService));
            // ToList copies the configurations, so later changes to the caller's sequence do not
            // affect page lookups; a null sequence throws ArgumentNullException.
            _pagesConfig = pagesConfig?.ToList() ?? throw new ArgumentNullException(nameof(pagesConfig));
            _mappingParameterRepository = mappingParameterRepository ?? throw new ArgumentNullException(nameof(mappingParameterRepository));
            _projectSettingsModelRepo = projectSettingsModelRepo;
            _textFileReader = textFileReader;
            _showMessageService = showMessageService;
            // The catalog-update service built here is shared by the add-element service and both
            // replace services, and all of them work on the same ManagerInfoVariables as the
            // delete and duplicate services.
            var updateCatalogSectionService = new UpdateCatalogSectionService(_document.ManagerInfoVariables);
            var deleteVariableService = new DeleteVariableService(_document.ManagerInfoVariables);
            var addArrayElementService = new AddArrayElementService(document, updateCatalogSectionService);
            var replaceArrayByVariableService = new ReplaceArrayByVariableService(_document.ManagerInfoVariables,
                variableReferenceService, deleteVariableService,updateCatalogSectionService);
            var replaceVariableByArrayService = new ReplaceVariableByArrayService(document.ManagerInfoVariables,
                variableReferenceService, addArrayElementService,updateCatalogSectionService);
            // The decorator factory receives both replace services; in this factory it is passed
            // only to RAM pages.
            _variableInfoDecoratorFactory = new VariableInfoDecoratorFactory(_variableReferenceService,_document, replaceArrayByVariableService, replaceVariableByArrayService);
            _truncateNameToMaxLengthService = truncateNameToMaxLengthService ?? throw new ArgumentNullException(nameof(truncateNameToMaxLengthService));
            _importNetworkVariablesFromCsvFileServiceFactory = importNetworkVariablesFromCsvFileServiceFactory ?? throw new ArgumentNullException(nameof(importNetworkVariablesFromCsvFileServiceFactory));
            _duplicateVariableService = new DuplicateVariableService(_document.ManagerInfoVariables);
        }

        [NotNull]
        public IVariablesTablePage CreateNetworkVariablesPage(NetworkDataGridBaseBehavior dataGridBehavior,
            IRs485DeviceInfo deviceInfo, DocumentVariablesController variablesController,
            VariablePageMode mode = VariablePageMode.Default)
        {
            // Network pages are built only for documents whose type satisfies the project document
            // specification; any other document type gets an InvalidOperationException.
            if (!DomainLayer.Project.ProjectDocumentTypeSpecification.Instance.IsSatisfied(_document.GetType()))
                throw new InvalidOperationException();
            // The page name carries the slot number, so each network slot keeps its own
            // configuration; slot 3 gives VariablesNetworkPage3.
            var pageName = $"{nameof(VariablesNetworkPage)}{deviceInfo.GetSlotNumber()}";
            var pageConfig = _pagesConfig.FirstOrDefault(c => c.PageName == pageName) ??
                             new VariablesPageConfig();

            IVariablesToCsvConverter<NetworkVariableInfo> variablesToCsvConverter;
            // The CSV converter depends on the device family's container version: versions 0 and 1
            // use the older converter keyed only by the device's unique id, version 2 also needs
            // the mapping parameter repository, and any other version throws
            // NotSupportedException.
            switch (_document.DeviceDescription.DeviceFamily.VersionContainers)
            {
                case 0:
                case 1:
                    variablesToCsvConverter =
                        new ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable.NetworkVariableToCsvConverter(deviceInfo.UniqueId);
                    break;
                case 2:
                    variablesToCsvConverter = new ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.VariablesTable.NetworkVariableToCsvConverter(_mappingParameterRepository, deviceInfo.UniqueId);
                    break;
                default:
                    throw new NotSupportedException(_document.DeviceDescription.DeviceFamily.VersionContainers.ToString());
            }

            // The presenter is made non-editable only in SelectOnly mode; every other mode leaves
            // editing enabled.
            return new VariablesNetworkPage(
                new VariablesNetworkPresenter(deviceInfo, _document, variablesController, pageConfig,
                    new SaveFileOnDiskService(), new ExportVariablesToCsvService<NetworkVariableInfo>(variablesToCsvConverter), _mappingParameterRepository, new VariableParameterPathProvider(_document.ManagerInfoVariables.Catalog), _importNetworkVariablesFromCsvFileServiceFactory,
                    _truncateNameToMaxLengthService)
                {
                    Editable = mode != VariablePageMode.SelectOnly
                }, dataGridBehavior, _variableReferenceService, _projectSettingsModelRepo, mode);
        }

        [NotNull]
        public IVariablesTablePage CreateRemoteNetworkVariablesPage(DataGridBaseBehavior dataGridBehavior,
            int slotNumber,
            IList<IModbusDevice> deviceInfos, DocumentVariablesController variablesController,
            VariablePageMode mode = VariablePageMode.Default)
        {
            if (dataGridBehavior == null) throw new ArgumentNullException(nameof(dataGridBehavior));
            // Remote pages require a project document and at least one device; an empty device
            // list throws InvalidOperationException before anything is built.
            if (!DomainLayer.Project.ProjectDocumentTypeSpecification.Instance.IsSatisfied(_document.GetType()) ||
                !deviceInfos.Any())
                throw new InvalidOperationException();
            // Remote pages are configured per slot in the same way, for example
            // VariablesRemoteDevicePage2 for slot 2.
            var pageName = $"{nameof(VariablesRemoteDevicePage)}{slotNumber}";
            var pageConfig = _pagesConfig.FirstOrDefault(c => c.PageName == pageName) ??
                             new VariablesPageConfig();

            // Local builder for serial-network devices; it runs only when the first device's
            // interface type selects it.
            VariablesRemoteDevicePresenter CreateNetworkPresenter()
            {
                var master = _document.DeviceDescription.MasterModbus;
                // The master's read and write function lists feed the function manager, so a
                // missing master throws ArgumentNullException with the MasterModbusError resource
                // message.
                if (master == null)
                    throw new ArgumentNullException(nameof(_document.DeviceDescription.MasterModbus),
                        Properties.Resources.MasterModbusError);
                var functionsManager = new NetworkVariableFunctionManager(master.ReadFunctions,
                    master.WriteFunctions);
                // Only devices that implement IRs485DeviceInfo are passed on; any others in the
                // list are filtered out.
                return new VariablesRemoteRs485DevicePresenter(slotNumber, deviceInfos.OfType<IRs485DeviceInfo>().ToList(),
                    functionsManager, _document, variablesController, pageConfig, _truncateNameToMaxLengthService);
            }

            VariablesRemoteDevicePresenter CreateLoraPresenter()
            {
                // A LoRa page uses just the first device, both for the presenter and for its
                // facade; any further devices in the list are ignored here.
                return new RemoteLoraDeviceVariablesPresenter(deviceInfos[0], new LoraDevicePresenterFacade(deviceInfos[0]),
                    slotNumber, variablesController, _document, pageConfig, _truncateNameToMaxLengthService);
            }

            // The first device's interface type chooses the presenter for the whole page: PartN
            // and PartNm both give the network presenter, Lora gives the LoRa presenter, and any
            // other type throws ArgumentOutOfRangeException.
            var presenter = deviceInfos[0].GetInterfaceType() switch
            {
                InterfaceType.PartN => CreateNetworkPresenter(),
                InterfaceType.PartNm => CreateNetworkPresenter(),
                InterfaceType.Lora => CreateLoraPresenter(),
                _ => throw new ArgumentOutOfRangeException()
            };
            return new VariablesRemoteDevicePage(presenter, dataGridBehavior, _variableReferenceService, mode);
        }

        [NotNull]
        public IVariablesTablePage CreateRamVariablesPage(DataGridBaseBehavior dataGridBehavior,
            VariablePageMode mode = VariablePageMode.Default,
            VariablePageSelectionMode selectionMode = VariablePageSelectionMode.Default)
        {
            if (dataGridBehavior == null) throw new ArgumentNullException(nameof(dataGridBehavior));
            // The RAM page has one fixed configuration entry, looked up under the name
            // VariablesPage.
            var pageConfig =
                _pagesConfig.FirstOrDefault(c => c.PageName == nameof(VariablesPage)) ??
                new VariablesPageConfig();
            // Only this page receives the variable decorator factory and the duplicate-variable
            // service, and its presenter reads structured text files through the injected reader.
            return new VariablesPage(
                new VariablesPresenter(_document, pageConfig, new SaveFileOnDiskService(), _textFileReader,_showMessageService, _truncateNameToMaxLengthService, _duplicateVariableService), 
                dataGridBehavior, _variableReferenceService,_projectSettingsModelRepo, _variableInfoDecoratorFactory, mode, selectionMode);
        }

        public IVariablesTablePage? CreateServiceVariablesPage(bool isPageReadOnly)
        {
            // The filter uses a non-short-circuit OR: writable variables are always listed, and
            // read-only ones are added only when isPageReadOnly is true. For example, with
            // isPageReadOnly false, a read-only service variable is left out.
            var variableInfoColllections = _document.GetVariableDescriptors()
                .OfType<ServiceVariableInfo>()
                .Where(item => !item.VariableDescriptor.IsReadOnly | isPageReadOnly)
                .ToList();
            
            // When no variables match, no page is made, so callers receive null and must handle
            // it.
            if (!variableInfoColllections.Any())
                return null;
            return new VariablesServicePage(new VariablesServicePresenter(variableInfoColllections))
                {
                    Title = Properties.Resources.String655
                };
        }
        
        public IVariablesTablePage CreateInputVariablesPage()
        {
            // Collects the variables of every input element on the active layer, sorted by element
            // title, expands arrays into their elements and wraps each one read-only.
            return new VariablesServicePage(new VariableCollectionViewModel(_document.ActiveLayer.Nodes
                .OfType<BaseElementInput>().OrderBy(item => item.Title)
                .SelectMany(GetVariableDescriptors)
                .Select(item => new ReadOnlyVariableInfoDecorator(item))))
                {
                    Title = Properties.Resources.Inputs
                };
        }
        
        public IVariablesTablePage CreateOutputVariablesPage()
        {
            // Works the same way as the input page, for output elements on the active layer.
            return new VariablesServicePage(new VariableCollectionViewModel(_document.ActiveLayer.Nodes
                .OfType<BaseElementOutput>().OrderBy(item => item.Title)
                .SelectMany(GetVariableDescriptors)
                .Select(item => new ReadOnlyVariableInfoDecorator(item))))
                {
                    Title = Properties.Resources.Outputs
                };
        }

        /// <summary>
        /// Flattens a container's variables so each array input/output variable is followed
        /// directly by the elements its GetElements returns; an array with two elements yields
        /// three entries, array first.
        /// </summary>
        private static IEnumerable<BaseVariableInfo> GetVariableDescriptors(IVariableDescriptorContainer container)
        {
            var list = new List<BaseVariableInfo>();
            foreach (var i in container.GetVariableDescriptors().OfType<BaseVariableInfo>())
            {
                list.Add(i);
                if (i is IArrayInputOutputVariableInfo arrayInputOutputContainer)
                    list.AddRange(arrayInputOutputContainer.GetElements().OfType<BaseVariableInfo>());
            }
            return list;
        }
    }
}
