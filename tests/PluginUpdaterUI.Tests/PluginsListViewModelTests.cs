/*
 * Tests the all-plugins and installed-plugins tabs against a local package feed. Each test packs
 * packages into the feed and builds a content client for Alpha and Beta. It then waits for each
 * tab to finish loading, drives selection and the setup, update and remove commands, and checks
 * both the files under the content folder and the rows of every tab. Tabs created through Loaded
 * are tracked so that Dispose can unregister them before the feed goes away.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using ContentUpdater;
using ContentUpdater.Configurations;
using ContentUpdater.Tests;
using PluginUpdaterUI.ViewModels;
using Xunit;

namespace PluginUpdaterUI.Tests
{
    /// <summary>
    /// The tabs talk through the process-wide messenger, so every tab test sits in this one class
    /// and unregisters its tabs at the end.
    /// </summary>
    public sealed class PluginsListViewModelTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance of the class for each test, so each test gets its own feed
        /// and content folder.
        /// </summary>
        private readonly TestFeed _feed = new TestFeed();
        private readonly List<PluginsListViewModel> _tabs = new List<PluginsListViewModel>();

        /// <summary>
        /// Returns a new client on each call, over the same feed address and content directory,
        /// with both packages limited to 1.* and put under the plugins folder.
        /// </summary>
        private IContentClient Client() =>
            ContentClientFactory.CreateClient(
                new ClientConfiguration(_feed.Server.Address, new List<string>(), new List<PackageConfig>
                {
                    new PackageConfig("Alpha", "1.*", "plugins"),
                    new PackageConfig("Beta", "1.*", "plugins"),
                }),
                new DirectoryInfo(_feed.Content));

        /// <summary>
        /// Records the tab before waiting, so a tab whose load times out is still unregistered in
        /// Dispose.
        /// </summary>
        private async Task<T> Loaded<T>(T tab) where T : PluginsListViewModel
        {
            _tabs.Add(tab);
            await Until(() => !tab.IsBusy);
            return tab;
        }

        /// <summary>
        /// Returns at once if the condition already holds; otherwise it polls every 20 ms and fails
        /// the test through Assert once 20 seconds have passed.
        /// </summary>
        private static async Task Until(Func<bool> done)
        {
            var watch = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(20), "timed out");
                await Task.Delay(20);
            }
        }

        /// <summary>
        /// Single throws if the id is missing or listed twice, so every lookup also checks that the
        /// tab lists the plug-in exactly once.
        /// </summary>
        private static PluginViewModel Row(PluginsListViewModel tab, string id) => tab.Plugins.Single(p => p.Id == id);

        /// <summary>Alpha 1.0.0 is installed and 1.2.0 is on the feed; Beta 1.0.0 is only on the feed.</summary>
        private async Task<IContentClient> AlphaInstalledWithAnUpdate()
        {
            // Only 1.0.0 of Alpha is on the feed when Restore runs, so 1.0.0 is what gets
            // installed; packing 1.2.0 afterwards creates the pending update.
            _feed.Pack("Alpha", "1.0.0");
            _feed.Pack("Beta", "1.0.0");
            await Client().Restore(new[] { "Alpha" });
            _feed.Pack("Alpha", "1.2.0");
            return Client();
        }

        [Fact]
        public async Task AllTab_ListsEachConfiguredPluginWithItsState()
        {
            var client = await AlphaInstalledWithAnUpdate();

            var all = await Loaded(new AllPluginsListViewModel("all", client));

            // Each tuple is (Id, Version, IsInstalled, NeedUpdate, NewVersion). On this tab
            // Alpha's Version is the feed's 1.2.0. Beta is not installed and still counts as
            // needing an update to 1.0.0.
            Assert.Equal(new[] { ("Alpha", "1.2.0", true, true, "1.2.0"), ("Beta", "1.0.0", false, true, "1.0.0") },
                all.Plugins.Select(p => (p.Id, p.Version, p.IsInstalled, p.NeedUpdate, p.NewVersion)));
        }

        [Fact]
        public async Task InstalledTab_ListsTheInstalledVersions()
        {
            var client = await AlphaInstalledWithAnUpdate();

            var installed = await Loaded(new InstalledPluginsListViewModel("installed", client));

            // Unlike the all tab, this tab shows the installed 1.0.0 as Version and the feed's
            // 1.2.0 as NewVersion, and it leaves out Beta.
            Assert.Equal(new[] { ("Alpha", "1.0.0", "1.2.0") }, installed.Plugins.Select(p => (p.Id, p.Version, p.NewVersion)));
        }

        [Fact]
        public async Task InstallSelected_InstallsThem_AndTheInstalledTabShowsThem()
        {
            var client = await AlphaInstalledWithAnUpdate();
            var all = await Loaded(new AllPluginsListViewModel("all", client));
            var installed = await Loaded(new InstalledPluginsListViewModel("installed", client));
            // With no row selected, setup is unavailable.
            Assert.False(all.CanSetup);

            Row(all, "Beta").IsSelected = true;
            // Selecting one row of two leaves the select-all state undetermined, which is null.
            Assert.Null(all.AreAllSelected);
            await ((IAsyncRelayCommand)all.SetupCommand).ExecuteAsync(null);
            // The installed tab is read only after it stops being busy, because it has to follow
            // an install made from the other tab.
            await Until(() => !installed.IsBusy);

            Assert.True(File.Exists(Path.Combine(_feed.Content, "plugins", "Beta", "readme.txt")));
            Assert.Equal((true, false), (Row(all, "Beta").IsInstalled, Row(all, "Beta").NeedUpdate));
            Assert.Equal(new[] { "Alpha", "Beta" }, installed.Plugins.Select(p => p.Id).OrderBy(id => id));
            // Both tabs, not only the one whose command ran, report that the installation status
            // changed.
            Assert.True(all.IsPluginsInstallationStatusChanged && installed.IsPluginsInstallationStatusChanged);
        }

        [Fact]
        public async Task Update_BringsTheInstalledPluginToTheNewVersion()
        {
            var client = await AlphaInstalledWithAnUpdate();
            var installed = await Loaded(new InstalledPluginsListViewModel("installed", client));
            var all = await Loaded(new AllPluginsListViewModel("all", client));

            // The update runs from a row of the installed tab; the all tab, which was loaded
            // separately, is checked below without being touched.
            await ((IAsyncRelayCommand)Row(installed, "Alpha").UpdateCommand).ExecuteAsync(null);

            Assert.Equal("Alpha 1.2.0", File.ReadAllText(Path.Combine(_feed.Content, "plugins", "Alpha", "readme.txt")));
            Assert.Equal(("1.2.0", false), (Row(installed, "Alpha").Version, Row(installed, "Alpha").NeedUpdate));
            Assert.False(Row(all, "Alpha").NeedUpdate);
        }

        [Fact]
        public async Task Remove_UninstallsIt_AndEveryTabFollows()
        {
            var client = await AlphaInstalledWithAnUpdate();
            var installed = await Loaded(new InstalledPluginsListViewModel("installed", client));
            var all = await Loaded(new AllPluginsListViewModel("all", client));

            await ((IAsyncRelayCommand)Row(installed, "Alpha").RemoveCommand).ExecuteAsync(null);

            Assert.False(Directory.Exists(Path.Combine(_feed.Content, "plugins", "Alpha")));
            Assert.Empty(installed.Plugins);
            // Once removed, Alpha is again not installed and needs an update, the same state Beta
            // was in before its install.
            Assert.Equal((false, true), (Row(all, "Alpha").IsInstalled, Row(all, "Alpha").NeedUpdate));
        }

        [Fact]
        public async Task AFailedInstall_LeavesTheRowWithAnError()
        {
            var client = await AlphaInstalledWithAnUpdate();
            var all = await Loaded(new AllPluginsListViewModel("all", client));
            // Deleting Beta's package after the tabs have loaded means the row still lists Beta
            // but the install has nothing to fetch.
            File.Delete(Path.Combine(_feed.Folder, "Beta.1.0.0.nupkg"));

            await ((IAsyncRelayCommand)Row(all, "Beta").UpdateCommand).ExecuteAsync(null);

            // The row holds the text UpdatePluginError rather than throwing, and Beta stays not
            // installed.
            Assert.Equal(("UpdatePluginError", false), (Row(all, "Beta").Error, Row(all, "Beta").IsInstalled));
        }

        public void Dispose()
        {
            // Unregisters every tracked tab before the feed is disposed, so none of this test's
            // tabs stay registered with the process-wide messenger for later tests.
            _tabs.ForEach(WeakReferenceMessenger.Default.UnregisterAll);
            _feed.Dispose();
        }
    }
}
