/*
 * Downloads the online components the user selected into the local library and reports each
 * outcome through the presenter. LoadComponentsAsync first deselects components already in the
 * library and reports them as loaded. It then clears the library state of the remaining selected
 * ones and sends download analytics for macros. Next it loads every macro, then every device
 * template, one at a time through the file service. Every attempted component is deselected
 * afterwards, and a failure sets its library state to false and adds an error message. The result
 * is true only if at least one download succeeded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ProgramRelayFBD.Properties;
using Jalmenex.General.OnlineDescriptions;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.DomainLayer.OnlineResources.Descriptors;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources
{
    public class LoadOnlineComponentsToLibraryService
    {
        private readonly ILoadFileService _loadFileService;

        public LoadOnlineComponentsToLibraryService(ILoadFileService loadFileService)
        {
            _loadFileService = loadFileService;
        }

        public async Task<bool> LoadComponentsAsync(IEnumerable<ComponentManagerOnlineEntity> onlineComponents, 
            IOnlineComponentManagerPresenter presenter)
        {
            // The list holds the same component objects, so the deselection done next is seen by
            // the IsSelected filter below.
            var components = onlineComponents.ToList();

            DeselectLoadedComponents(components, presenter);

            var selectedComponents = components
                .Where(c => c.IsSelected)
                .ToList();

            // If every selected item was already in the library, nothing is left to download and
            // the method returns false without calling the file service.
            if (selectedComponents.Count == 0)
            {
                return false;
            }

            foreach (var component in selectedComponents)
            {
                // The state is reset to null before the download; a failed load later sets it to
                // false in HandleException.
                component.InLibraryState = null;
                if(component is OnlineMacro)
                {
                    presenter.SendAnalyticsMacroDownload(component.Name);
                }
            }

            return await LoadSelectedComponentsAsync(selectedComponents, presenter);
        }

        private void DeselectLoadedComponents(IEnumerable<ComponentManagerOnlineEntity> onlineComponents, 
            IOnlineComponentManagerPresenter presenter)
        {
            var loadedComponents = onlineComponents
                .Where(c => c.IsSelected && c.InLibraryState == true);

            foreach (var loadedComponent in loadedComponents)
            {
                loadedComponent.IsSelected = false;
                presenter.AddSuccessMessage(
                    string.Format(Resources.ComponentSuccesfullyLoaded, loadedComponent.Name));
            }
        }

        private async Task<bool> LoadSelectedComponentsAsync(List<ComponentManagerOnlineEntity> onlineComponents, 
            IOnlineComponentManagerPresenter presenter)
        {
            // Counts successful loads of both macros and devices; for example, 0 macros plus 2
            // devices gives 2, so the method returns true.
            var countLoadedMacroComponents = 0;

            // A selected component that is neither OnlineMacro nor OnlineLibraryNetDevice is not
            // loaded here and stays selected.
            var macroComponents = onlineComponents.OfType<OnlineMacro>();
            countLoadedMacroComponents += await LoadMacroComponentsAsync(macroComponents, presenter);

            var deviceComponents = onlineComponents.OfType<OnlineLibraryNetDevice>();
            countLoadedMacroComponents += await LoadDeviceComponentsAsync(deviceComponents, presenter);

            return countLoadedMacroComponents > 0;
        }

        private async Task<int> LoadMacroComponentsAsync(IEnumerable<ComponentManagerOnlineEntity> onlineComponents, 
            IOnlineComponentManagerPresenter presenter)
        {
            var counter = 0;
            
            foreach (var component in onlineComponents)
            {
                try
                {
                    await _loadFileService.LoadMacroToPathAsync(component, Brand.Current.LibraryComponentAdress);
                    presenter.AddSuccessMessage(
                        string.Format(Resources.ComponentLoadedToLibrary, component.Name));
                    counter++;
                }
                catch (WrongMacroModificationIdException)
                {
                    HandleException(component, presenter, Resources.LoadComponentToLocaLibraryError);
                }
                catch (Exception)
                {
                    HandleException(component, presenter, Resources.ComponentMissingFileError);
                }
                // Deselects the component whether its load succeeded or failed.
                component.IsSelected = false;
            }

            return counter;
        }

        private async Task<int> LoadDeviceComponentsAsync(IEnumerable<ComponentManagerOnlineEntity> onlineComponents, 
            IOnlineComponentManagerPresenter presenter)
        {
            var counter = 0;
            
            foreach (var component in onlineComponents)
            {
                try
                {
                    await _loadFileService.LoadDeviceTemplateToPathAsync(component, Brand.Current.LibraryComponentAdress);
                    presenter.AddSuccessMessage(
                        string.Format(Resources.ComponentLoadedToLibrary, component.Name));
                    counter++;
                }
                catch (Exception)
                {
                    HandleException(component, presenter, Resources.ComponentMissingFileError);
                }
                component.IsSelected = false;
            }

            return counter;
        }

        /// <summary>
        /// Reports a failure by formatting the template with the component name, then marks the
        /// component as not in the library.
        /// </summary>
        private static void HandleException(ComponentManagerOnlineEntity component, 
            IOnlineComponentManagerPresenter presenter, string messageTemplate)
        {
            presenter.AddErrorMessage(string.Format(messageTemplate, component.Name));
            component.InLibraryState = false;
        }
    }
}
