/*
 * Copies the components a user selected in the online catalogue into the local library and reports
 * each result through the presenter. LoadComponents first clears the selection on items already in
 * the library and reports them as loaded. It then resets the remaining selected items and sends an
 * analytics event for each. After that it loads them by category in a fixed order, each item on
 * its own. A failed item gets an error message and its library state is set to false. Items that
 * load raise an OnlineComponentLoadedEvent. Every item that goes through a loader is deselected
 * whatever the outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DomainTemplates;
using Jalmenex.General;
using Jalmenex.General.OnlineDescriptions;
using ProgramRelayFBD.ApplicationLayer.Analytics;
using ProgramRelayFBD.ApplicationLayer.OnlineResources.BoundaryObjects;
using ProgramRelayFBD.DomainLayer.OnlineResources.Descriptors;
using ProgramRelayFBD.DomainLayer.OnlineResources.Events;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources
{
    public class LoadOnlineComponentsToLocalLibraryService : ILoadOnlineComponentsToLocalLibraryService
    {
        private readonly ILoadFileService _loadFileService;

        private readonly IAnalyticsFacade _analytics;

        public LoadOnlineComponentsToLocalLibraryService(
            ILoadFileService loadFileService,
            IAnalyticsFacade analyticsFacade)
        {
            _loadFileService = loadFileService;
            _analytics = analyticsFacade;
        }

        public async Task LoadComponents(
            IEnumerable<ComponentManagerOnlineEntity> onlineComponents,
            IOnlineComponentManagerPresenter presenter)
        {
            // Copied to a list because the items are filtered more than once and their selection
            // flags change between passes.
            var items = onlineComponents.ToList();

            // This must run before the filter below so components already in the library are not
            // loaded again.
            DeselectLoadedComponents(items, presenter);

            var selectedComponents = items.Where(c => c.IsSelected).ToList();

            if (selectedComponents.Count == 0)
            {
                return;
            }

            foreach (var component in selectedComponents)
            {
                // Null clears any earlier result before the load; a failure sets it back to false
                // in HandleException.
                component.InLibraryState = null;
                // All analytics events are sent, one at a time, before any download starts.
                await NotifyAnalitycsComponentLoaded(component);
            }

            await LoadSelectedComponents(selectedComponents, presenter);
        }

        /// <summary>
        /// Only items that are both selected and have InLibraryState exactly true are affected;
        /// false or null leaves them selected.
        /// </summary>
        private static void DeselectLoadedComponents(IEnumerable<ComponentManagerOnlineEntity> onlineComponents, IOnlineComponentManagerPresenter presenter)
        {
            foreach (var component in onlineComponents
                .Where(c =>
                    c.IsSelected &&
                    c.InLibraryState == true))
            {
                component.IsSelected = false;
                presenter.AddSuccessMessage(string.Format(
                    Properties.Resources.ComponentSuccesfullyLoaded,
                    component.Name));
            }
        }

        /// <summary>
        /// Devices and any other type map to null, so no event is sent for them.
        /// </summary>
        private async Task NotifyAnalitycsComponentLoaded(ComponentManagerOnlineEntity component)
        {
            var operation =
                component.Type switch
                {
                    ComponentTypesEnum.Macro => "MacroDownload",
                    ComponentTypesEnum.Function => "FunctionDownload",
                    ComponentTypesEnum.FunctionBlock => "FunctionBlockDownload",
                    _ => null,
                };

            if (operation != null)
            {
                await _analytics.SendEvent(operation, component.Name);
            }
        }

        /// <summary>
        /// Filters by runtime type in the order macros, devices, functions, function blocks; an
        /// item of none of these four types reaches neither loader and stays selected.
        /// </summary>
        private async Task LoadSelectedComponents(List<ComponentManagerOnlineEntity> onlineComponents, IOnlineComponentManagerPresenter presenter)
        {
            await LoadOnlineComponents(onlineComponents.OfType<OnlineMacro>(), presenter);
            await LoadDeviceComponents(onlineComponents.OfType<OnlineLibraryNetDevice>(), presenter);
            await LoadOnlineComponents(onlineComponents.OfType<OnlineStFunction>(), presenter);
            await LoadOnlineComponents(onlineComponents.OfType<OnlineStFunctionBlock>(), presenter);
        }

        /// <summary>
        /// Used for macros, ST functions and ST function blocks; items load one at a time, so one
        /// failure does not stop the rest.
        /// </summary>
        private async Task LoadOnlineComponents(IEnumerable<ComponentManagerOnlineEntity> onlineComponents, IOnlineComponentManagerPresenter presenter)
        {
            foreach (var component in onlineComponents)
            {
                try
                {
                    var result = await _loadFileService
                        .LoadOnlineComponentToPathAsync(component, Brand.Current.LibraryComponentAdress);

                    presenter.AddSuccessMessage(string.Format(
                        Properties.Resources.ComponentLoadedToLibrary,
                        component.Name));

                    // Carries the result's metadata and file name, together with the component's
                    // minimum required version.
                    DomainEvents.Raise(new OnlineComponentLoadedEvent(
                        result.MetaData,
                        result.ComponentFileName,
                        component.MinRequiredVersion));
                }
                catch (WrongOnlineComponentModificationIdException)
                {
                    // A modification-id mismatch gets its own message; every other failure is
                    // reported as a missing file.
                    HandleException(
                        component,
                        presenter,
                        Properties.Resources.LoadComponentToLocaLibraryError);
                }
                catch (Exception)
                {
                    HandleException(
                        component,
                        presenter,
                        Properties.Resources.ComponentMissingFileError);
                }

                // Cleared after both success and failure, so the item is not picked up again by
                // the next call.
                component.IsSelected = false;
            }
        }

        /// <summary>
        /// Same flow as LoadOnlineComponents, except that every failure, a modification-id mismatch
        /// included, gets the missing-file message.
        /// </summary>
        private async Task LoadDeviceComponents(IEnumerable<ComponentManagerOnlineEntity> onlineComponents, IOnlineComponentManagerPresenter presenter)
        {
            foreach (var component in onlineComponents)
            {
                try
                {
                    var result = await _loadFileService
                        .LoadOnlineComponentToPathAsync(component, Brand.Current.LibraryComponentAdress);

                    presenter.AddSuccessMessage(string.Format(
                        Properties.Resources.ComponentLoadedToLibrary,
                        component.Name));

                    DomainEvents.Raise(new OnlineComponentLoadedEvent(
                        result.MetaData,
                        result.ComponentFileName,
                        component.MinRequiredVersion));
                }
                catch (Exception)
                {
                    HandleException(
                        component,
                        presenter,
                        Properties.Resources.ComponentMissingFileError);
                }

                component.IsSelected = false;
            }
        }

        /// <summary>
        /// Fills the template with the component name as its only argument, then marks the item as
        /// not in the library.
        /// </summary>
        private static void HandleException(
            ComponentManagerOnlineEntity component,
            IOnlineComponentManagerPresenter presenter,
            string messageTemplate)
        {
            presenter.AddErrorMessage(string.Format(
                            messageTemplate,
                            component.Name));

            component.InLibraryState = false;
        }
    }
}
