/*
 * Opens the plugin package management window over the injected content client and returns its
 * result. The constructor rejects a null client, and each ShowDialog call creates a new
 * PackageModule.
 */
using ContentUpdater;
using PluginUpdaterUI;
using ProgramRelayFBD.DomainLayer.Interfaces;
using System;

namespace ProgramRelayFBD.DomainLayer.Helper
{
    /// <summary>
    /// Диалог с управлением каталогами подключаемых библиотек.
    /// </summary>
    internal class PluginManagerDialog : IPluginManagerDialog
    {
        private readonly IContentClient _client;

        public PluginManagerDialog(IContentClient client)
        {
            _client = client ?? throw new ArgumentNullException(nameof(client));
        }

        /// <summary>
        /// Показать диалог.
        /// </summary>
        public bool ShowDialog()
        {
            return new PackageModule(_client).ShowDialog();
        }
    }
}
