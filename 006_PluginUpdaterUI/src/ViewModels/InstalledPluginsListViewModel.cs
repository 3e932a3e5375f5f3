/*
 * Lists the installed packages and uninstalls the selected ones, keeping its rows in step with
 * status messages from every tab: deleted packages drop out, updated ones take their new version,
 * and ones installed from another tab cause a reload.
 */
using ContentUpdater;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using PluginUpdaterUI.Messages;

namespace PluginUpdaterUI.ViewModels
{
    /// <summary>Вкладка установленных плагинов: выбранные удаляются.</summary>
    public class InstalledPluginsListViewModel : PluginsListViewModel
    {
        public InstalledPluginsListViewModel(string title, IContentClient client)
            : base(title, client, NotifyInstalledToken)
        {
            Messenger.Register<InstalledPluginsListViewModel, PluginStatusChangedMessage, string>(this, NotifyInstalledToken, (r, message) => r.PluginStatusChanged(message));
            _ = LoadInstalled();
        }

        /// <summary>
        /// Load also reads the installed packages itself for the installed flags, so each load
        /// calls InstalledPackages twice.
        /// </summary>
        private Task LoadInstalled() =>
            Load(_client.InstalledPackages, Properties.Resources.NoInstalledPluginsTitle, Properties.Resources.NoInstalledPluginsDescription);

        private void PluginStatusChanged(PluginStatusChangedMessage message)
        {
            IsPluginsInstallationStatusChanged = true;
            var plugin = Plugins.FirstOrDefault(p => p.Id == message.Id);
            if (message.NewStatus == PluginStatus.Deleted)
            {
                // Removing here while RemovePlugins runs does not disturb its loop, because that
                // method walks a copied list.
                if (plugin != null) Plugins.Remove(plugin);
            }
            else if (plugin != null)
            {
                // Keeps the old version when no update version is known; example: 1.0 with
                // NewVersion 1.2 becomes 1.2.
                plugin.Version = plugin.NewVersion ?? plugin.Version;
                plugin.NeedUpdate = false;
            }
            else
            {
                // Installed from another tab: the list is read again to show it.
                _ = LoadInstalled();
            }
        }

        /// <summary>
        /// Each removal that succeeds sends a Deleted message back to this tab, whose handler drops
        /// the row.
        /// </summary>
        public override ICommand SetupCommand => new AsyncRelayCommand(() => RemovePlugins(Plugins.Where(p => p.IsSelected).ToList()));

        public override string SetupCommandImageSource => "../Resources/Delete.png";

        public override string SetupCommandTitle => Properties.Resources.RemoveSelectedButton;

        public override string SetupCommandTooltip => Properties.Resources.RemoveSelectedButtonTooltip;
    }
}
