/*
 * Keeps online component entities and local library component metadata in step through two
 * repositories. Each ObserveStatus call stores its object, sets the InLibraryState flag on the
 * matching online entity, and subscribes to PropertyChanged. After that, a change of
 * InProjectState on either side is copied to the counterpart found through the other repository.
 * Unsubscribe undoes the library side, and Clear empties both repositories without detaching any
 * handler.
 */
using ProgramRelayFBD.DomainLayer.OnlineResources;
using Jalmenex.ExternalInterfaces;
using System.ComponentModel;
using Jalmenex.General.OnlineDescriptions;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources
{
    public class ComponentsStatusSynchronizer : IComponentsStatusSynchronizer
    {
        /// <summary>
        /// Online entities; LibraryComponentStatusChanged and Unsubscribe search here for the
        /// counterpart of a library component.
        /// </summary>
        private readonly IOnlineComponentRepository _onlineComponentsRepo;
        /// <summary>
        /// Library metadata; OnlineComponentStatusChanged and the InLibraryState lookup of a new
        /// online entity search here.
        /// </summary>
        private readonly IComponentMetaDataRepository _libraryComponentsRepo;

        public ComponentsStatusSynchronizer(IOnlineComponentRepository onlineComponentsRepository, 
            IComponentMetaDataRepository libraryComponentsRepository)
        {
            _onlineComponentsRepo = onlineComponentsRepository;
            _libraryComponentsRepo = libraryComponentsRepository;
        }

        public void ObserveStatus(ComponentManagerOnlineEntity entity)
        {
            _onlineComponentsRepo.Store(entity);
            // The flag is computed from the library repository as it is now; library components
            // added later set it through the other ObserveStatus overload.
            entity.InLibraryState = ExistInLibrary(entity);
            entity.PropertyChanged += OnlineComponentStatusChanged;
        }

        public void ObserveStatus(ComponentMetaDataBase component)
        {
            _libraryComponentsRepo.Store(component);
            var onlineComponent = GetOnlineComponentByMetaData(component);
            if (onlineComponent != null)
            {
                // An online entity that was observed earlier learns here that its component has
                // reached the library.
                onlineComponent.InLibraryState = true;
            }
            component.PropertyChanged += LibraryComponentStatusChanged;
        }

        public void Unsubscribe(ComponentMetaDataBase component)
        {
            // The flag is cleared while the component is still in the library repository; the
            // lookup itself only uses the online repository.
            var onlineComponent = GetOnlineComponentByMetaData(component);
            if (onlineComponent != null)
            {
                onlineComponent.InLibraryState = false;
            }
            _libraryComponentsRepo.Remove(component);
            component.PropertyChanged -= LibraryComponentStatusChanged;
        }

        public void Clear()
        {
            _libraryComponentsRepo.Clear();
            _onlineComponentsRepo.Clear();
        }

        private void LibraryComponentStatusChanged(object sender, PropertyChangedEventArgs e)
        {
            var component = (ComponentMetaDataBase)sender;
            // Only InProjectState is mirrored; every other property change is ignored.
            if (e.PropertyName != nameof(ComponentMetaDataBase.InProjectState))
            {
                return;
            }

            // If there is no online counterpart, the change stays on the library side only.
            var onlineComponent = GetOnlineComponentByMetaData(component);
            if (onlineComponent != null)
            {
                onlineComponent.InProjectState = component.InProjectState;
            }
        }

        private void OnlineComponentStatusChanged(object sender, PropertyChangedEventArgs e)
        {
            var component = (ComponentManagerOnlineEntity)sender;
            if (e.PropertyName != nameof(ComponentManagerOnlineEntity.InProjectState))
            {
                return;
            }

            // The variable holds the library counterpart; null means the entity has no library
            // match and nothing is copied.
            var onlineComponent = GetLibraryComponentByOnlineEntity(component);
            if (onlineComponent != null)
            {
                onlineComponent.InProjectState = component.InProjectState;
            }
        }

        private bool ExistInOnlineBase(ComponentMetaDataBase metaData)
        {
            return _onlineComponentsRepo.ContainsByMetaData(metaData);
        }

        /// <summary>
        /// Returns null instead of calling Load when the metadata is unknown, so callers only need
        /// a null check.
        /// </summary>
        private ComponentManagerOnlineEntity GetOnlineComponentByMetaData(ComponentMetaDataBase metaData)
        {
            if (!ExistInOnlineBase(metaData))
            {
                return null;
            }
            return _onlineComponentsRepo.LoadByMetaData(metaData);
        }

        private bool ExistInLibrary(ComponentManagerOnlineEntity entity)
        {
            return _libraryComponentsRepo.ContainsByOnlineComponent(entity);
        }

        private ComponentMetaDataBase GetLibraryComponentByOnlineEntity(ComponentManagerOnlineEntity entity)
        {
            if (!ExistInLibrary(entity))
            {
                return null;
            }
            return _libraryComponentsRepo.LoadByOnlineComponent(entity);
        }
    }
}
