/*
 * Loads a visualization module from an assembly file in the application's base directory, creates
 * the named class as IModuleVisualization, and connects it to the host. The module is initialized
 * with the main frame facade, a VisualizationHostAdapter bundling the main presenter and the
 * repositories held here, and the event aggregator. Any failure while resolving or initializing
 * shows an error box naming the file and then rethrows the same exception.
 */
using System.Windows.Forms;
using CommandProcessor;
using Jalmenex.ExternalInterfaces;
using Jalmenex.MessageBox;
using Jalmenex.General;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization;

namespace ProgramRelayFBD.InfrastructureLayer.Details
{
    public sealed class VisualizationModuleLoader : IVisualizationModuleLoader
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IMainFrameFacade _mainFrameFacade;
        private readonly ISimulationVariableRepository _simulationVariableRepo;
        private readonly IToolbarCommandCollection _toolbarCommandCollection;
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;
        private readonly IDeviceTargetRepository _deviceTargetRepository;
        private readonly IVariableUniqueIdModificatorSerializer _variableUniqueIdModificatorSerializer;

        public VisualizationModuleLoader(IEventAggregator eventAggregator, IMainFrameFacade mainFrameFacade,
            ISimulationVariableRepository simulationVariableRepo,
            IToolbarCommandCollection toolbarCommandCollection,
            IProjectSettingsModelRepository projectSettingsModelRepo, IDeviceTargetRepository deviceTargetRepository,
            IVariableUniqueIdModificatorSerializer variableUniqueIdModificatorSerializer)
        {
            _eventAggregator = eventAggregator;
            _mainFrameFacade = mainFrameFacade;
            _simulationVariableRepo = simulationVariableRepo;
            _toolbarCommandCollection = toolbarCommandCollection;
            _projectSettingsModelRepo = projectSettingsModelRepo;
            _deviceTargetRepository = deviceTargetRepository;
            // Only the serializer is null-checked; the other dependencies are stored as given and
            // reach the module through the host adapter.
            _variableUniqueIdModificatorSerializer = variableUniqueIdModificatorSerializer ?? throw new ArgumentNullException(nameof(variableUniqueIdModificatorSerializer));
        }

        public IModuleVisualization LoadVisualizationModule(string fileName, string nameClass,
            FormPresenter mainPresenter)
        {
            try
            {
                // The file name is joined to the application base directory rather than the
                // working directory, so a relative name resolves next to the executable, while
                // Path.Combine keeps an absolute name as it is.
                var module = ModuleLoader.Resolve<IModuleVisualization>(
                    Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName), nameClass);
                module.Initialize(_mainFrameFacade,
                    new VisualizationHostAdapter(mainPresenter, _eventAggregator, _simulationVariableRepo,
                        _toolbarCommandCollection,
                        _projectSettingsModelRepo, _deviceTargetRepository, _variableUniqueIdModificatorSerializer), _eventAggregator);
                return module;
            }
            catch (Exception)
            {
                // The file name is wrapped in bold tags before being formatted into the String252
                // resource text for the message box.
                var message = string.Format(Properties.Resources.String252, "<b>"+fileName+"</b>");
                MessageBoxEx.Show(message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Error);
                // A bare throw keeps the original stack trace, so callers still receive the
                // failure after the user has been told.
                throw;
            }
        }
    }
}
