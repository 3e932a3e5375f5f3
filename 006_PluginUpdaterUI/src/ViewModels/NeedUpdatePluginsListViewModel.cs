/*
 * Lists the installed plugins that have a newer valid version and lets the user update or remove
 * them one at a time or as a selected batch. The constructor captures the UI dispatcher and starts
 * loading in the background. Loading pairs installed packages with a map from id to target version
 * and fills Plugins. Each successful action removes the entry, refreshes PluginsNotifyCount and
 * broadcasts a PluginStatusChangedMessage on the installed and all-plugins tokens. Messages on the
 * update token remove matching entries.
 */
using ContentUpdater;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using PluginUpdaterUI.Messages;
using Jalmenex.General;

namespace PluginUpdaterUI.ViewModels
{
    public class NeedUpdatePluginsListViewModel : PluginsListViewModel
    {
        public NeedUpdatePluginsListViewModel(string title, IContentClient client)
            : base(title, client, "ToUpdate")
        {
            // CurrentDispatcher is read here, on the constructing thread, because inside the
            // started task it would return a dispatcher for the worker thread instead.
            var dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
            // StartNew with an async lambda yields a Task<Task> that is not awaited, so the
            // constructor returns before loading finishes.
            Task.Factory.StartNew(() => Initialize(dispatcher));
        }

        private async Task Initialize(System.Windows.Threading.Dispatcher dispatcher)
        {
            try
            {
                var packages = await _client.InstalledPackages();
                Dictionary<string, string> idToUpdate = null;
                try
                {
                    // An HttpRequestException is treated as having no connection. The early return
                    // skips message registration, so this instance then ignores status changes;
                    // the finally block still hides the progress indicator.
                    idToUpdate = await _client.IsUpdateRequiredToMaxValidVersion();
                }
                catch (HttpRequestException)
                {
                    NoPluginsTitle = Properties.Resources.NoInternetConnectionTitle;
                    NoPluginsDescription = Properties.Resources.NoInternetConnectionDescription;
                    return;
                }

                // Only packages whose id is a key in the map are kept, and the mapped value
                // becomes the offered version. For example, installed A, B, C with map {B: "2.0"}
                // yields one view model, for B at 2.0. The query is lazy and runs inside
                // AddViewModelsToCollection.
                var plugins = packages.Where(p => idToUpdate.ContainsKey(p.Id))
                                      .Select(p => CreateViewModel(p, idToUpdate[p.Id]));
                AddViewModelsToCollection(plugins, dispatcher);
                dispatcher.Invoke(() => PluginsNotifyCount = Plugins.Count());
                // Registration happens only after the list is filled, so messages sent earlier are
                // never applied here.
                Messenger.Register<NeedUpdatePluginsListViewModel, PluginStatusChangedMessage, string>(this, NotifyUpdateToken, (r, message) => r.PlaginStatusChanged(message));
                if (Plugins.Count == 0)
                {
                    NoPluginsTitle = Properties.Resources.NoUpdatePluginsTitle;
                    NoPluginsDescription = Properties.Resources.NoUpdatePluginsDescription;
                }
            }
            finally
            {
                IsProgressVisible = System.Windows.Visibility.Collapsed;
            }
        }

        private void PlaginStatusChanged(PluginStatusChangedMessage obj)
        {
            // Only Updated and Deleted remove an entry; ids not in the list are ignored.
            if (obj.NewStatus is not PluginStatus.Updated and not PluginStatus.Deleted) return;
            var plugin = Plugins.FirstOrDefault(p => p.Id == obj.Id);
            if (plugin == null) return;
            Plugins.Remove(plugin);
            PluginsNotifyCount = Plugins.Count();
        }

        private PluginViewModel CreateViewModel(Package plugin, string newVersion)
        {
            // The commands capture just the id and look the entry up again when run, so a command
            // for an entry already removed does nothing.
            var model = new PluginViewModel(plugin, new PackageStatus(true, true, newVersion), new AsyncRelayCommand(RemoveSingle), new AsyncRelayCommand(UpdateSingle), _currentToken);
            return model;

            async Task RemoveSingle() => await RemoveSinglePlugin(plugin.Id);
            async Task UpdateSingle() => await UpdateSinglePlugin(plugin.Id);

        }

        private async Task RemoveSinglePlugin(string id)
        {
            PluginViewModel plugin = Plugins.FirstOrDefault(p => p.Id == id);
            if (plugin == null) return;

            try
            {
                await _client.UninstallPackage(id);
                Plugins.Remove(plugin);
                PluginsNotifyCount = Plugins.Count();
                // Notifications go to the installed and all-plugins tokens, not the update token
                // this list listens on, so its own handler is not triggered.
                Messenger.Send(new PluginStatusChangedMessage(id, PluginStatus.Deleted), NotifyInstalledToken);
                Messenger.Send(new PluginStatusChangedMessage(id, PluginStatus.Deleted), NotifyAllToken);
            }
            catch (Exception)
            {
                plugin.Error = Properties.Resources.UninstallPluginError;
            }
        }

        private async Task UpdateSinglePlugin(string id)
        {
            PluginViewModel plugin = Plugins.FirstOrDefault(p => p.Id == id);
            if (plugin == null) return;

            try
            {
                plugin.IsBusy = true;
                var restoreResult = await _client.Restore(new[] { plugin.Id });
                if (restoreResult.IsSuccess)
                {                    
                    Plugins.Remove(plugin);
                    Messenger.Send(new PluginStatusChangedMessage(id, PluginStatus.Updated), NotifyInstalledToken);
                    Messenger.Send(new PluginStatusChangedMessage(id, PluginStatus.Updated), NotifyAllToken);
                }
                else
                {
                    var failed = restoreResult.FailedPackages.FirstOrDefault(p => p.Id == id);
                    // When the restore fails but this id is not among the failed packages, no
                    // error is shown and the count is not refreshed, though the finally block
                    // still clears IsBusy.
                    if (failed == null) return;
                    plugin.Error = Properties.Resources.UpdatePluginError;
                }
                PluginsNotifyCount = Plugins.Count();
            }
            catch (Exception)
            {
                plugin.Error = Properties.Resources.UpdatePluginError;
            }
            finally
            {
                plugin.IsBusy = false;
            }
        }

        private async Task UpdatePlugins()
        {
            // ToList takes a snapshot of the selection so that removing entries from Plugins later
            // does not change what is iterated.
            var pluginsToUpdate = Plugins.Where(p => p.IsSelected).ToList();
            try
            {
                pluginsToUpdate.ForEach(p => p.IsBusy = true);
                var restoreResult = await _client.Restore(pluginsToUpdate.Select(p => p.Id));
                // This query is lazy and is re-enumerated by each Contains call below.
                var failedPluginsIds = restoreResult.FailedPackages.Select(r => r.Id);
                pluginsToUpdate.Where(p => failedPluginsIds.Contains(p.Id)).ToList().ForEach(f => f.Error = Properties.Resources.UpdatePluginError);
                var succeedPlugins = pluginsToUpdate.Where(p => !failedPluginsIds.Contains(p.Id)).ToList();
                succeedPlugins.ForEach(p =>
                {
                    Plugins.Remove(p);
                    Messenger.Send(new PluginStatusChangedMessage(p.Id, PluginStatus.Updated), NotifyAllToken);
                    Messenger.Send(new PluginStatusChangedMessage(p.Id, PluginStatus.Updated), NotifyInstalledToken);
                });
                // The flag is set even when every selected plugin failed.
                IsPluginsInstallationStatusChanged = true;
                PluginsNotifyCount = Plugins.Count();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Busy flags are cleared whether or not the restore throws; the exception then
                // propagates to the command.
                pluginsToUpdate.ForEach(p => p.IsBusy = false);
            }
        }

        /// <summary>
        /// Each read of the property creates a new command instance.
        /// </summary>
        public override ICommand SetupCommand => new AsyncRelayCommand(UpdatePlugins);

        protected override bool CanExecuteSetupCommand()
        {
            // Only an explicit false disables the command; null and true fall through to the busy
            // check.
            if (AreAllSelected.HasValue && AreAllSelected == false)
                return false;

            return !IsBusy;
        }

        public override string SetupCommandImageSource => "../Resources/Reload.png";

        public override string SetupCommandTitle => Properties.Resources.UpdateSelectedButton;

        public override string SetupCommandTooltip => Properties.Resources.UpdateSelectedButtonTooltip;
    }
}
