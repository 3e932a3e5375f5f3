/*
 * Shows online components in a selection view and hands the user's actions to application
 * services, passing the presenter itself to each service. Loading from the online base is started
 * here, and new entities arrive through AddComponents, which subscribes each one to selection
 * events before adding them to the shared manager list. Both install operations clear the log and
 * turn installing off while their service runs. A finally block turns installing back on even when
 * the service throws. Selection changes fetch component data asynchronously, then publish its
 * metadata, or nulls when nothing usable is selected or the fetch fails.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ProgramRelayFBD.ApplicationLayer.OnlineResources;
using ProgramRelayFBD.ApplicationLayer.OnlineResources.BoundaryObjects;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.General.OnlineDescriptions;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources
{
    public class OnlineComponentManagerPresenter : ComponentManagerBasePresenter<ComponentManagerOnlineEntity>, IOnlineComponentManagerPresenter
    {
        private readonly IMessageLog _logger;
        private readonly ILoadOnlineComponentsToLocalLibraryService _loadComponentsToLibraryService;
        private readonly ILoadComponentsFromOnlineBaseService _loadComponentsFromOnlineBaseService;
        private readonly LoadOnlineComponentsToProjectService _loadComponentsToProjectService;
        private readonly DisplayComponentDataService _displayComponentDataService;
        /// <summary>
        /// Fixed at construction and used only for loads into the project.
        /// </summary>
        private readonly DeviceDescription _projectDeviceDescription;

        public OnlineComponentManagerPresenter(ISelectionHeaderView view, IMessageLog logger, 
            ILoadOnlineComponentsToLocalLibraryService loadOnlineComponentsToLibrary, 
            ILoadComponentsFromOnlineBaseService loadComponentsFromOnlineBaseService, 
            LoadOnlineComponentsToProjectService loadOnlineComponentsToProjectService, 
            DisplayComponentDataService displayComponentDataService,
            DeviceDescription projectDeviceDescription) 
            : base(view)
        {
            _logger = logger;
            _loadComponentsToLibraryService = loadOnlineComponentsToLibrary;
            _loadComponentsFromOnlineBaseService = loadComponentsFromOnlineBaseService;
            _loadComponentsToProjectService = loadOnlineComponentsToProjectService;
            _displayComponentDataService = displayComponentDataService;
            _projectDeviceDescription = projectDeviceDescription;
        }

        public async Task LoadSelectedComponentsToProject()
        {
            _logger.ClearMessages();
            // Turned off before the await so the view can't start a second install while this one
            // is running.
            IsReadyToInstalling = false;
            try
            {
                // Every original manager item is passed, not a filtered copy. The presenter is
                // passed too, so the service can reach its message and component methods.
                await _loadComponentsToProjectService.LoadComponents(ManagerComponents.GetOriginalItems(),
                    this, _projectDeviceDescription);
            }
            finally
            {
                IsReadyToInstalling = true;
            }
        }

        public async Task LoadSelectedComponentsToLibrary()
        {
            _logger.ClearMessages();
            IsReadyToInstalling = false;
            try
            {
                await _loadComponentsToLibraryService.LoadComponents(ManagerComponents.GetOriginalItems(), this);
            }
            finally
            {
                IsReadyToInstalling = true;
            }
        }

        /// <summary>
        /// Declared async void, so callers can't await it. Each call publishes only after its own
        /// fetch finishes, so overlapping selections may publish out of order.
        /// </summary>
        public async void OnSelectedComponentChanged(object currentRowDataBoundItem)
        {
            var onlineComponent = currentRowDataBoundItem as ComponentManagerOnlineEntity;
            // A null row, or a row holding any other type, clears the metadata panel.
            if (onlineComponent == null)
            {
                FireMetaDataSelectionChanged(null, null, null);
                return;
            }

            try
            {
                OnlineComponentData onlineComponentData = await _displayComponentDataService.Display(onlineComponent, this);
                FireMetaDataSelectionChanged(onlineComponentData.MetaData, onlineComponentData.DescriptionFileName,
                    onlineComponent.MinRequiredVersion);
            }
            catch
            {
                FireMetaDataSelectionChanged(null, null, null);
            }
        }

        public void LoadOnlineComponentsInfo()
        {
            _loadComponentsFromOnlineBaseService.Load(this);
        }

        public void AddComponents(IEnumerable<ComponentManagerOnlineEntity> components)
        {
            // Materialized once so the source is enumerated a single time for both subscribing and
            // adding.
            List<ComponentManagerOnlineEntity> list = components.ToList();
            foreach (ComponentManagerOnlineEntity item in list)
            {
                SelectionManager.SubscribeToSelectionEvent(item);
            }

            ManagerComponents.AddRange(list, false);
            // Raised only after all the items are in the list, so handlers see the full new set.
            FireCategoriesChanging();
        }

        /// <summary>
        /// This method and the two below only forward to the shared message log.
        /// </summary>
        public void AddSuccessMessage(string message)
        {
            _logger.AddSuccess(message);
        }

        public void AddErrorMessage(string message)
        {
            _logger.AddError(message);
        }

        public void ClearMessages()
        {
            _logger.ClearMessages();
        }
    }
}
