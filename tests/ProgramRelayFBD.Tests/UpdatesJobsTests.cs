using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Serialization;
using AddOn.Messages.CommandResults;
using AddOn.Messages.Commands;
using CommandProcessor;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using ContentUpdater;
using ContentUpdater.Tests;
using Jalmenex.DeviceTemplates.DomainLayer;
using Jalmenex.DeviceTemplates.InfrastructureLayer.Adapters.Serialization;
using Jalmenex.DeviceTemplates.InfrastructureLayer.Adapters.StoreModels;
using Jalmenex.ExternalInterfaces;
using Jalmenex.General.OnlineDescriptions;
using Jalmenex.Updater;
using Nevron.UI.WinForm.Controls;
using Ninject;
using PluginUpdaterUI.ViewModels;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Details.DI_Inject_Modules;
using ProgramRelayFBD.DomainLayer.OnlineResources.Descriptors;
using ProgramRelayFBD.PresentationLayer;
using ProgramRelayFBD.PresentationLayer.Views;
using UpdateServer;
using Xunit;

namespace ProgramRelayFBD.Tests
{
    /// <summary>
    /// Updates, the plug-in manager and add-ons, run from the main window that the kernel makes as
    /// Program.Main does, against the stand-ins on 127.0.0.1.
    /// </summary>
    public class UpdatesJobsTests
    {
        private const string ConfigFileName = "config.cfg";
        private static readonly Version ProgramVersion = typeof(Form1).Assembly.GetName().Version;

        [Fact]
        public void AnUpdateFoundOnTheUpdateServerIsInstalled()
        {
            using var site = new UpdateSite();
            site.OfferCriticalUpdate("p");

            var installed = site.CheckAndRunUpdate();

            Assert.All(installed, p => Assert.Null(p.Error));
            Assert.Equal(new[] { "Setup.exe", "plugins/p.dll" }, installed.Select(p => p.Name));
            Assert.Equal("p", File.ReadAllText(Path.Combine(site.ProgramFolder, "plugins", "p.dll")));
        }

        [Fact]
        public void AnUpdateWhoseFileDoesNotMatchItsMd5EndsWithItsError()
        {
            using var site = new UpdateSite();
            site.OfferCriticalUpdate("broken");

            var installed = site.CheckAndRunUpdate();

            Assert.Equal(new[] { "plugins/p.dll" }, installed.Where(p => p.Error != null).Select(p => p.Name));
            Assert.False(File.Exists(Path.Combine(site.ProgramFolder, "plugins", "p.dll")));
        }

        [Fact]
        public void ADeviceTemplateOfTheOnlineLibraryIsLoadedIntoTheLocalLibrary()
        {
            using var site = new UpdateSite();
            var device = site.OfferDeviceTemplate();
            var libraryFile = Path.Combine(Brand.Current.LibraryComponentAdress, device.FileName);
            ComponentManagerForm manager = null;
            Task loading = null;
            try
            {
                MainWindow.Run(async (kernel, form) =>
                {
                    var menu = typeof(Form1).GetField("menuOnlineMacroes", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                    MenuCommands(form).First(c => c.Context == menu).PerformClick();
                    Assert.True(await MainWindow.Until(() => loading != null && loading.IsCompleted && !manager.Visible || MainWindow.Messages.Count > 0));
                    Assert.True(MainWindow.Messages.Count == 0, string.Join("|", MainWindow.Messages));
                    await loading;
                }, onDialog: dialog =>
                {
                    if (!(dialog is ComponentManagerForm form))
                        return false;
                    if (manager == null)
                    {
                        manager = form;
                        loading = LoadIntoLibrary(form);
                    }
                    return true;
                });

                Assert.Equal(File.ReadAllBytes(Path.Combine(site.ServerFolder, "NetDevices", device.FileName)), File.ReadAllBytes(libraryFile));
            }
            finally
            {
                File.Delete(libraryFile);
            }

            async Task LoadIntoLibrary(ComponentManagerForm form)
            {
                try
                {
                    var online = MainWindow.Controls(form).OfType<OnlineComponentManagerPage>().Single();
                    var grid = MainWindow.Controls(online).OfType<DataGridView>().Single();
                    ComponentManagerOnlineEntity offered = null;
                    Assert.True(await MainWindow.Until(() => (offered = ((IEnumerable)grid.DataSource).Cast<ComponentManagerOnlineEntity>().FirstOrDefault()) != null));
                    Assert.Equal(device.UniqueId, offered.UniqueId);
                    offered.IsSelected = true;

                    MainWindow.Controls(online).OfType<Button>().Single(b => b.Text == "Загрузить в библиотеку").PerformClick();

                    var library = MainWindow.Controls(MainWindow.Controls(form).OfType<ComponentManagerLibraryPage>().Single()).OfType<DataGridView>().Single();
                    Assert.True(await MainWindow.Until(() => ((IEnumerable)library.DataSource).Cast<ComponentMetaDataBase>().Any(c => c.UniqueId == device.UniqueId)));
                    Assert.False(offered.IsSelected);
                }
                finally
                {
                    form.Close();
                }
            }
        }

        [Fact]
        public void ANewReleaseFoundAtStartIsShownInAPopup()
        {
            using var site = new UpdateSite();
            site.OfferNewRelease();

            MainWindow.Run(async (kernel, form) =>
            {
                var popups = typeof(Form1).GetField("_popupNotifyService", BindingFlags.NonPublic | BindingFlags.Instance);
                Assert.True(await MainWindow.Until(() => popups.GetValue(form) != null || MainWindow.Messages.Count > 0));
                // The popup's timer hides it after five seconds from a timer thread.
                await Task.Delay(TimeSpan.FromSeconds(6));
                Assert.True(MainWindow.Messages.Count == 0, string.Join("|", MainWindow.Messages));
            });
        }

        [Fact]
        public void APluginIsInstalledAndRemovedThroughThePluginManager()
        {
            using var feed = new TestFeed();
            feed.Pack("Alpha", "1.0.0");
            var plugins = Path.Combine(feed.Content, "plugins");
            var configFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Content.config");
            var shipped = File.ReadAllText(configFile);
            File.WriteAllText(configFile, $"<ClientConfiguration><Source>{feed.Server.Address}</Source><Tags /><Packages><Package>" +
                $"<Id>Alpha</Id><Version>1.*</Version><InstallLocation>{plugins}</InstallLocation></Package></Packages></ClientConfiguration>");
            try
            {
                MainWindow.Run(async (kernel, form) =>
                {
                    var client = kernel.Get<IContentClient>();
                    var all = new AllPluginsListViewModel("all", client);
                    var installed = new InstalledPluginsListViewModel("installed", client);
                    try
                    {
                        Assert.True(await MainWindow.Until(() => !all.IsBusy && !installed.IsBusy));
                        var alpha = all.Plugins.Single();
                        Assert.Empty(installed.Plugins);
                        alpha.IsSelected = true;

                        await ((IAsyncRelayCommand)all.SetupCommand).ExecuteAsync(null);
                        Assert.True(await MainWindow.Until(() => installed.Plugins.Count == 1));

                        Assert.True(alpha.IsInstalled);
                        Assert.Equal("Alpha 1.0.0", File.ReadAllText(Path.Combine(plugins, "Alpha", "readme.txt")));

                        await ((IAsyncRelayCommand)installed.Plugins.Single().RemoveCommand).ExecuteAsync(null);

                        Assert.False(alpha.IsInstalled);
                        Assert.False(Directory.Exists(Path.Combine(plugins, "Alpha")));
                        Assert.Empty(await client.InstalledPackages());
                    }
                    finally
                    {
                        WeakReferenceMessenger.Default.UnregisterAll(all);
                        WeakReferenceMessenger.Default.UnregisterAll(installed);
                    }
                });
            }
            finally
            {
                File.WriteAllText(configFile, shipped);
            }
        }

        [Fact]
        public void AnAddOnsMenuItemReachesTheMainWindowAndRunsItsCommand()
        {
            var addOns = NativeMethods.AddOnDirectoryFullPath;
            var existed = Directory.Exists(addOns);
            var folder = Path.Combine(addOns, nameof(MenuAddOn));
            Directory.CreateDirectory(folder);
            File.Copy(typeof(MenuAddOn).Assembly.Location, Path.Combine(folder, Path.GetFileName(typeof(MenuAddOn).Assembly.Location)), true);
            Properties.Settings.Default.PluginsCopied = false;
            try
            {
                MainWindow.Run(async (kernel, form) =>
                {
                    NCommand item = null;
                    Assert.True(await MainWindow.Until(() => (item = MenuCommands(form).FirstOrDefault(c => c.Properties.Text == MenuAddOn.Title)) != null));

                    item.PerformClick();

                    Assert.Equal(ProgramVersion, AppDomain.CurrentDomain.GetData(MenuAddOn.Title));
                    Assert.True(item.Properties.BeginGroup);
                });
            }
            finally
            {
                Directory.Delete(existed ? folder : addOns, true);
                foreach (var copy in Directory.GetDirectories(Path.GetDirectoryName(addOns), "AddOn_rtc_*"))
                {
                    Directory.Delete(copy, true);
                }
            }
        }

        /// <summary>
        /// An add-on as the program finds it in its add-on folder: a command processor that gives
        /// its menu item and runs its command.
        /// </summary>
        [Export(typeof(ICommandProcessor))]
        public sealed class MenuAddOn : ICommandProcessor
        {
            internal const string Title = "Test add-on";
            private static readonly Guid CommandId = Guid.NewGuid();

            public CommandResult Handle(Command command)
            {
                switch (command)
                {
                    case GetMenuItemCommand _:
                        return new GetMenuItemResult(CommandId, Title, "runs the test add-on");
                    case ExecuteCommand execute:
                        AppDomain.CurrentDomain.SetData(Title, execute.HostVersion);
                        return SuccessfulResult.Instance;
                    default:
                        return new ErrorResult(new NotSupportedException());
                }
            }
        }

        /// <summary>
        /// The update server stand-in on the port that the OnlineServerAddress setting names, serving
        /// a folder with the program's updates, and the program's folder that an update goes into.
        /// </summary>
        private sealed class UpdateSite : IDisposable
        {
            private readonly string _root = Path.Combine(Path.GetTempPath(), "UpdatesJobsTests", Guid.NewGuid().ToString("N"));
            private readonly StaticFileServer _server;

            public UpdateSite()
            {
                Directory.CreateDirectory(ProgramFolder);
                Directory.CreateDirectory(ServerFolder);
                _server = new StaticFileServer(ServerFolder, new Uri(ConfigurationManager.AppSettings["OnlineServerAddress"]).Port);
                _server.Start();
            }

            public string ServerFolder => Path.Combine(_root, "server");

            public string ProgramFolder => Path.Combine(_root, "program");

            /// <summary>
            /// No new release, and a newer build of this release whose plug-in file is served with
            /// the given text, the MD5 of "p" being what the config gives.
            /// </summary>
            public void OfferCriticalUpdate(string served)
            {
                var release = Path.Combine(ServerFolder, "Updates", $"{ProgramVersion.Major}.{ProgramVersion.Minor}");
                Write(Path.Combine(ServerFolder, "Updates", "NewRelease", ConfigFileName), $"File: Setup.exe 0 PostExecutable; Version: {ProgramVersion}\r\n");
                Write(Path.Combine(release, ConfigFileName),
                    $"File: Setup.exe {Md5("setup")} PostExecutable; Version: {ProgramVersion.Major}.{ProgramVersion.Minor}.{ProgramVersion.Build + 1}.0\r\n" +
                    $"File: plugins/p.dll {Md5("p")}\r\n");
                Write(Path.Combine(release, "Setup.exe"), "setup");
                Write(Path.Combine(release, "plugins", "p.dll"), served);
            }

            /// <summary>
            /// A release of the next major version.
            /// </summary>
            public void OfferNewRelease()
            {
                Write(Path.Combine(ServerFolder, "Updates", "NewRelease", ConfigFileName), $"File: Setup.exe 0 PostExecutable; Version: {ProgramVersion.Major + 1}.0.0.0\r\n");
            }

            /// <summary>
            /// A device template of the online library: the list of the base's network devices and
            /// the template's file, made as 004 writes it.
            /// </summary>
            public OnlineLibraryNetDevice OfferDeviceTemplate()
            {
                var device = new OnlineLibraryNetDevice
                {
                    UniqueId = Guid.NewGuid(), ModificationId = Guid.NewGuid(), Name = "Pump", GroupName = "Pumps",
                    FileName = $"Pump-{Guid.NewGuid():N}.dvtpe"
                };
                var metaData = new DeviceMetaData { Name = device.Name, UniqueId = device.UniqueId, ModificationId = device.ModificationId, GroupName = device.GroupName };
                var serializer = new DeviceTemplateSerializer();
                serializer.Add(new DeviceStoreModel(new DeviceTemplateStoreModel { Version = 2, UniqueId = device.UniqueId, VariableModels = new VariableStoreModel[0] },
                    DeviceMetaDataStoreModel.From(metaData.CreateSnapshot())));
                var folder = Path.Combine(ServerFolder, "NetDevices");
                Directory.CreateDirectory(folder);
                File.WriteAllBytes(Path.Combine(folder, device.FileName), serializer.Serialize().ToArray());
                using var config = File.Create(Path.Combine(folder, "config.xml"));
                new XmlSerializer(typeof(List<OnlineLibraryNetDevice>)).Serialize(config, new List<OnlineLibraryNetDevice> { device });
                return device;
            }

            /// <summary>
            /// The update window's check finds the update and runs it; the updater that the program
            /// starts installs it into the program's folder. Gives the files it ended with.
            /// </summary>
            public IList<Jalmenex.Updater.Parameter> CheckAndRunUpdate()
            {
                var updater = new Updater(ProgramFolder, Path.Combine(_root, "download"));
                // The check at start is turned off (its notification is a WPF window, which does not
                // show under Mono); the update window checks.
                Microsoft.Win32.Registry.SetValue(NativeMethods.KeyUserData, "IsUpdates", bool.FalseString);
                try
                {
                    MainWindow.Run(async (kernel, form) =>
                    {
                        var check = new CheckUpdatesViewModel(form.Presenter, kernel.Get<IRunUpdateService>(), kernel.Get<IStartProcessService>(), form);

                        await check.CheckAsync();
                        Assert.True(check.IsCriticalUpdateFound, check.Status);
                        check.RunUpdate();

                        Assert.True(check.IsNeedCloseApplication);
                        Assert.Same(updater.Completed.Task, await Task.WhenAny(updater.Completed.Task, Task.Delay(TimeSpan.FromSeconds(30))));
                    }, kernel => kernel.Rebind<IRunUpdateService>().ToConstant(updater));
                }
                finally
                {
                    Microsoft.Win32.Registry.SetValue(NativeMethods.KeyUserData, "IsUpdates", bool.TrueString);
                }

                return updater.Completed.Task.Result;
            }

            public void Dispose()
            {
                _server.Dispose();
                Directory.Delete(_root, true);
            }

            private static void Write(string path, string text)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, text);
            }

            private static string Md5(string text) =>
                BitConverter.ToString(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", string.Empty);
        }

        /// <summary>
        /// Stands in for Updater.exe, the program that RunUpdateService starts with the address of
        /// the update: it installs the update into the program's folder through Jalmenex.Updater.
        /// </summary>
        private sealed class Updater : IRunUpdateService, IHost
        {
            private readonly string _programFolder;
            private readonly string _downloadFolder;

            public Updater(string programFolder, string downloadFolder)
            {
                _programFolder = programFolder;
                _downloadFolder = downloadFolder;
            }

            public TaskCompletionSource<IList<Jalmenex.Updater.Parameter>> Completed { get; } = new TaskCompletionSource<IList<Jalmenex.Updater.Parameter>>();

            public bool Run(string address, IWindow mainForm)
            {
                var loader = new LoaderOfUpdates(address, _downloadFolder);
                loader.AllTasksCompleted += (_, e) => Completed.TrySetResult(e.List);
                _ = Install(loader);
                return true;
            }

            public void SetText(string text)
            {
            }

            private async Task Install(LoaderOfUpdates loader)
            {
                try
                {
                    await loader.LoadConfigFile(ConfigFileName);
                    await loader.Run(_programFolder, this);
                }
                catch (Exception exception)
                {
                    Completed.TrySetException(exception);
                }
            }
        }

        private static IEnumerable<NCommand> MenuCommands(Control control)
        {
            IEnumerable<NCommand> All(IEnumerable<NCommand> commands) => commands.SelectMany(c => new[] { c }.Concat(All(c.Commands)));
            return control.Controls.Cast<Control>().SelectMany(c => (c is NMenuBar bar ? All(bar.Commands) : Enumerable.Empty<NCommand>()).Concat(MenuCommands(c)));
        }
    }
}
