/*
 * Shows the packages from the client's List call, each with its installed and update state, and
 * installs or updates the selected ones; it keeps those flags current from the status messages any
 * tab sends.
 */
using ContentUpdater;
using System.Linq;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using PluginUpdaterUI.Messages;

namespace PluginUpdaterUI.ViewModels
{
    /// <summary>
    /// Вкладка всех плагинов из конфигурации с их состоянием: выбранные устанавливаются или
    /// обновляются.
    /// </summary>
    public class AllPluginsListViewModel : PluginsListViewModel
    {
        public AllPluginsListViewModel(string title, IContentClient client)
            : base(title, client, NotifyAllToken)
        {
            // Registered under this tab's own token, which every tab's Notify sends to, including
            // this one.
            Messenger.Register<AllPluginsListViewModel, PluginStatusChangedMessage, string>(this, NotifyAllToken, (r, message) => r.PluginStatusChanged(message));
            // Loading starts without being awaited; the inherited busy flag keeps the progress
            // animation visible meanwhile.
            _ = Load(_client.List, Properties.Resources.NoPluginsTitle, Properties.Resources.NoPluginsDescription);
        }

        private void PluginStatusChanged(PluginStatusChangedMessage message)
        {
            IsPluginsInstallationStatusChanged = true;
            var plugin = Plugins.FirstOrDefault(p => p.Id == message.Id);
            // Packages outside this list are ignored, but the changed flag is already set.
            if (plugin == null) return;

            // An uninstalled plugin can be installed again.
            plugin.IsInstalled = message.NewStatus == PluginStatus.Updated;
            // Updated gives installed true and NeedUpdate false; Deleted gives installed false and
            // NeedUpdate true.
            plugin.NeedUpdate = message.NewStatus == PluginStatus.Deleted;
        }

        /// <summary>
        /// A new command is built on each read, and the selection is read only when it runs.
        /// </summary>
        public override ICommand SetupCommand => new AsyncRelayCommand(() => UpdatePlugins(Plugins.Where(p => p.IsSelected).ToList()));

        public override string SetupCommandImageSource => "../Resources/Reload.png";

        public override string SetupCommandTitle => Properties.Resources.InstallSelectedButton;

        public override string SetupCommandTooltip => Properties.Resources.InstallSelectedButtonTooltip;
    }
}
