/*
 * These tests run the main window through MainWindow.Run and check updates, the plug-in manager,
 * the component manager's online library and add-ons against a local static file server.
 * UpdateSite writes update config files, installers and library components into a temporary server
 * folder and serves that folder on the port of the OnlineServerAddress setting. Updater replaces
 * IRunUpdateService so that an update is installed in-process into the site's program folder, with
 * the per-file results passed back through a TaskCompletionSource. HelperProgram finds a program
 * the application started by scanning /proc, then kills it and runs it again for a process that
 * has already ended. Tests that change shared state (Content.config, settings, a registry value,
 * the add-on folder) restore it in finally.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Configuration;
using System.Drawing;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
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
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources;
using ProgramRelayFBD.InfrastructureLayer.Details.DI_Inject_Modules;
using ProgramRelayFBD.DomainLayer.Macroes;
using ProgramRelayFBD.DomainLayer.OnlineResources.Descriptors;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ST;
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
        /// <summary>
        /// This name is used for the server's NewRelease config, for each release's config and for
        /// the file that Updater loads first.
        /// </summary>
        private const string ConfigFileName = "config.cfg";
        private static readonly Version ProgramVersion = typeof(Form1).Assembly.GetName().Version;

        [Fact]
        public void AnUpdateFoundOnTheUpdateServerIsInstalled()
        {
            using var site = new UpdateSite();
            // The plug-in is served as "p", which matches the MD5 written in the config, so both
            // files check out.
            site.OfferCriticalUpdate("p");

            var installed = site.CheckAndRunUpdate();

            Assert.All(installed, p => Assert.Null(p.Error));
            // Files come back in the order the release's config lists them, Setup.exe first.
            Assert.Equal(new[] { "Setup.exe", "plugins/p.dll" }, installed.Select(p => p.Name));
            // The plug-in file lands under the site's program folder with the served text.
            Assert.Equal("p", File.ReadAllText(Path.Combine(site.ProgramFolder, "plugins", "p.dll")));
        }

        [Fact]
        public void AnUpdateWhoseFileDoesNotMatchItsMd5EndsWithItsError()
        {
            using var site = new UpdateSite();
            // The served text "broken" does not match the config's MD5 of "p", while Setup.exe
            // still matches its MD5 of "setup".
            site.OfferCriticalUpdate("broken");

            var installed = site.CheckAndRunUpdate();

            Assert.Equal(new[] { "Setup.exe", "plugins/p.dll" }, installed.Select(p => p.Name));
            // Only the plug-in carries an error; Setup.exe is installed without one.
            Assert.Equal(new[] { "plugins/p.dll" }, installed.Where(p => p.Error != null).Select(p => p.Name));
            // A file that fails its MD5 check is not written to the program folder.
            Assert.False(File.Exists(Path.Combine(site.ProgramFolder, "plugins", "p.dll")));
        }

        /// <summary>
        /// The component manager of a project lists the online library's four categories, each from
        /// its own config.xml, in its grid, whose rows are ticked and loaded into the local library;
        /// the log tells of each.
        /// </summary>
        [Fact]
        public void TheOnlineLibraryListsItsFourCategoriesAndLoadsOneComponentOfEachIntoTheLocalLibrary()
        {
            using var site = new UpdateSite();
            var offered = site.OfferComponents();
            // The local library paths are worked out before the job runs, so that finally deletes
            // them even when an assertion fails partway through.
            var libraryFiles = offered.Select(c => Path.Combine(Brand.Current.LibraryComponentAdress, c.FileName)).ToList();
            try
            {
                InComponentManager(async form =>
                {
                    var online = MainWindow.Controls(form).OfType<OnlineComponentManagerPage>().Single();
                    var grid = MainWindow.Controls(online).OfType<DataGridView>().Single();
                    // The grid fills asynchronously, so the test waits for one row per offered
                    // component, four in all.
                    Assert.True(await MainWindow.Until(() => grid.Rows.Count == offered.Count));
                    var shown = grid.Rows.Cast<DataGridViewRow>().Select(row => (ComponentManagerOnlineEntity)row.DataBoundItem).ToList();
                    // Ids are sorted on both sides because the grid's row order is not checked.
                    Assert.Equal(offered.Select(c => c.UniqueId).OrderBy(id => id), shown.Select(c => c.UniqueId).OrderBy(id => id));
                    foreach (DataGridViewRow row in grid.Rows)
                    {
                        Assert.Equal(shown[row.Index].Type, row.Cells[1].Value);
                        row.Cells[0].Value = true;
                    }
                    Assert.All(shown, c => Assert.True(c.IsSelected));

                    // The load button is found by its caption, so changing that text breaks this
                    // lookup.
                    MainWindow.Controls(online).OfType<Button>().Single(b => b.Text == "Загрузить в библиотеку").PerformClick();

                    var library = MainWindow.Controls(MainWindow.Controls(form).OfType<ComponentManagerLibraryPage>().Single()).OfType<DataGridView>().Single();
                    // Loading is asynchronous; the wait lasts until the local library page's data
                    // source holds every offered id, and the log is shown as the failure message.
                    Assert.True(await MainWindow.Until(() => offered.All(o => ((IEnumerable)library.DataSource).Cast<ComponentMetaDataBase>()
                        .Any(c => c.UniqueId == o.UniqueId))), Log(form));
                    // After loading, every ticked row is unticked again.
                    Assert.All(shown, c => Assert.False(c.IsSelected));
                    var log = MainWindow.Controls(form).OfType<ListBox>().Single();
                    // The log must be visible and hold one line per loaded component.
                    Assert.True(log.Visible && log.Items.Count == offered.Count, Log(form));
                });

                // Each library file must match the served file byte for byte, so loading copies
                // the file without changing it.
                foreach (var component in offered)
                    Assert.Equal(File.ReadAllBytes(Path.Combine(site.ServerFolder, component.Folder, component.FileName)),
                        File.ReadAllBytes(Path.Combine(Brand.Current.LibraryComponentAdress, component.FileName)));
            }
            finally
            {
                libraryFiles.ForEach(File.Delete);
            }
        }

        /// <summary>
        /// A component imported into the local library from a folder whose name holds the old-file
        /// mark is loaded as any other: only the file's own name marks it old.
        /// </summary>
        [Fact]
        public void AComponentImportedFromAFolderMarkedOldIsAddedToTheLocalLibrary()
        {
            using var site = new UpdateSite();
            var macro = site.OfferComponents().Single(c => c.Folder == "Macroes");
            // The copy goes into a folder whose name holds "(old)", while the file keeps its own
            // name from the server.
            var file = Path.Combine(site.ServerFolder, "Saved (old)", macro.FileName);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.Copy(Path.Combine(site.ServerFolder, macro.Folder, macro.FileName), file);
            try
            {
                InComponentManager(async form =>
                {
                    var page = MainWindow.Controls(form).OfType<ComponentManagerLibraryPage>().Single();
                    // The presenter is read from the page's private "_presenter" field; renaming
                    // that field breaks the test at run time.
                    var presenter = (ComponentLibraryPresenter)typeof(ComponentManagerLibraryPage)
                        .GetField("_presenter", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);
                    // The file picker is replaced by a function that returns just the copied path.
                    await presenter.ImportComponents(() => new[] { file });
                    var library = MainWindow.Controls(page).OfType<DataGridView>().Single();
                    Assert.True(await MainWindow.Until(() => ((IEnumerable)library.DataSource).Cast<ComponentMetaDataBase>()
                        .Any(c => c.UniqueId == macro.UniqueId)), Log(form));
                });
            }
            finally
            {
                // Only the imported file is removed from the local library; the server copy goes
                // with the site's root folder.
                File.Delete(Path.Combine(Brand.Current.LibraryComponentAdress, macro.FileName));
            }
        }

        /// <summary>
        /// A device and a macro of the online library, selected in the component manager, show
        /// their details.
        /// </summary>
        [Fact]
        public void AComponentSelectedInTheOnlineLibraryShowsItsDetails()
        {
            using var site = new UpdateSite();
            site.OfferComponents();
            InComponentManager(async form =>
            {
                var grid = MainWindow.Controls(MainWindow.Controls(form).OfType<OnlineComponentManagerPage>().Single()).OfType<DataGridView>().Single();
                // OfferComponents puts one component in each of four folders, so four rows mean
                // every category has loaded.
                Assert.True(await MainWindow.Until(() => grid.Rows.Count == 4));
                // Each component name is paired with the details view type expected for it: a
                // device's view for Pump and the macro view for Mixer.
                foreach (var (name, details) in new[] { ("Pump", typeof(Jalmenex.InterfaceRs485.Views.Rs485SlaveDeviceMetaDataView)), ("Mixer", typeof(MacroDetailsView)) })
                {
                    // Making a cell in the component's row current is what selects it.
                    grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>().Single(row => ((ComponentManagerOnlineEntity)row.DataBoundItem).Name == name).Cells[1];
                    var view = MainWindow.Controls(form).Single(control => control.GetType() == details);
                    // The details view shows the name with one leading space, and the test waits
                    // until a label with that text is visible.
                    Assert.True(await MainWindow.Until(() => view.Visible && MainWindow.Controls(view).OfType<Label>().Any(label => label.Text == " " + name)), Log(form));
                }
            });
        }

        /// <summary>
        /// Help → check for updates tells in its window of the critical update that the server
        /// offers, also when the server has no new release.
        /// </summary>
        [Fact]
        public void TheUpdateWindowTellsOfTheUpdateThatTheServerOffers()
        {
            using var site = new UpdateSite();
            site.OfferCriticalUpdate("p");
            // Without the NewRelease config the server offers no new release, so the window can
            // only report the critical update.
            File.Delete(Path.Combine(site.ServerFolder, "Updates", "NewRelease", ConfigFileName));
            var status = string.Empty;
            var ticks = 0;
            MainWindow.Run((kernel, form) =>
            {
                // Clicks the menu command that the form keeps in its nCommand16 field.
                SchemeEditorJobsTests.Field<NCommand>(form, "nCommand16").PerformClick();
                return Task.CompletedTask;
            }, onDialog: dialog =>
            {
                if (!(dialog is Views.CheckUpdatesView))
                    return false;
                status = MainWindow.Controls(dialog).OfType<Label>().Single(label => label.Dock == DockStyle.Fill).Text;
                if (status != string.Empty || ++ticks > 50)
                    dialog.Close();
                return true;
            });

            // The expected status is String666 formatted with Major.Minor.(Build + 1).0, the
            // version that OfferCriticalUpdate writes into the release's config.
            Assert.Equal(string.Format(Properties.Resources.String666, new Version(ProgramVersion.Major, ProgramVersion.Minor, ProgramVersion.Build + 1, 0)), status);
        }

        /// <summary>
        /// The component manager shows in its log the category whose list the online library lacks.
        /// </summary>
        [Fact]
        public void ACategoryMissingFromTheOnlineLibraryIsReportedInTheLog()
        {
            // No component is offered, so no category folder on the server has a config.xml. The
            // log must reach four lines, one per category, among them the function-block
            // category's message.
            using var site = new UpdateSite();
            InComponentManager(async form =>
            {
                var log = MainWindow.Controls(form).OfType<ListBox>().Single();
                Assert.True(await MainWindow.Until(() => log.Items.Count == 4), Log(form));
                Assert.True(log.Visible);
                Assert.Contains(Properties.Resources.StFunctionBlockConfigError, Log(form));
            });
        }

        /// <summary>
        /// The job in the component manager that the menu of a new project opens; the window is
        /// closed after it.
        /// </summary>
        private static void InComponentManager(Func<ComponentManagerForm, Task> job)
        {
            // Both lambdas capture these two: the dialog handler sets them and the main job waits
            // on them.
            ComponentManagerForm manager = null;
            Task running = null;
            MainWindow.Run(async (kernel, form) =>
            {
                await MainWindow.NewProjectAsync(kernel, form);
                // The online-library menu context is read from a private Form1 field by name.
                var menu = (NCommandContext)typeof(Form1).GetField("menuOnlineMacroes", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                // The menu becomes usable only some time after the new project is made, so the
                // test waits for it to be enabled before clicking.
                Assert.True(await MainWindow.Until(menu.GetEnabled));
                // The click goes to the NCommand that is bound to that menu context, which
                // MenuCommands finds among the form's menu bars.
                MenuCommands(form).First(c => c.Context == menu).PerformClick();
                // Waits until the job has finished and the manager is hidden, or until a message
                // appears, so that an error shown instead of the manager does not hang the test.
                Assert.True(await MainWindow.Until(() => running != null && running.IsCompleted && !manager.Visible || MainWindow.Messages.Count > 0));
                Assert.True(MainWindow.Messages.Count == 0, string.Join("|", MainWindow.Messages));
                // Awaiting the job rethrows any assertion failure it raised, in the main window's
                // job.
                await running;
            }, onDialog: dialog =>
            {
                // Only a ComponentManagerForm is claimed; any other dialog returns false.
                if (!(dialog is ComponentManagerForm form))
                    return false;
                // The job starts only for the first manager seen; later calls for a manager just
                // report it as claimed.
                if (manager == null)
                {
                    manager = form;
                    running = Run(form);
                }
                return true;
            });

            async Task Run(ComponentManagerForm form)
            {
                try
                {
                    await job(form);
                }
                finally
                {
                    form.Close();
                }
            }
        }

        /// <summary>
        /// A new release found at start is offered in a popup, whose update, answered yes, starts
        /// Updater.exe beside the program with its process id and the release's address and closes
        /// the program; once the program has ended the updater puts the release's files in place
        /// and starts its installer.
        /// </summary>
        [Fact]
        public void ANewReleaseFoundAtStartIsInstalledByTheUpdaterWhenTheProgramHasEnded()
        {
            using var site = new UpdateSite();
            // OfferNewRelease passes this folder to the installer it offers, so the folder
            // disappearing shows that the installer ran.
            var installerRun = Directory.CreateDirectory(Path.Combine(site.ServerFolder, "InstallerRun")).FullName;
            site.OfferNewRelease(installerRun);
            UpdatePopups popups = null;

            MainWindow.Run(async (kernel, form) =>
            {
                // The form's own popup service is wrapped and put back into its private field, so
                // that the update popup's view model can be caught.
                popups = new UpdatePopups(form.PopupNotifyService);
                typeof(Form1).GetField("_popupNotifyService", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, popups);
                // The release check runs when the program starts; the test waits for the popup or
                // for an error message.
                Assert.True(await MainWindow.Until(() => popups.Update != null || MainWindow.Messages.Count > 0));
                Assert.True(MainWindow.Messages.Count == 0, string.Join("|", MainWindow.Messages));
                // Running the update command with the popup's link leads to the message box that
                // the dialog handler answers with Yes.
                popups.Update.RunUpdateCommand.Execute(popups.Update.Link);
            }, onDialog: dialog =>
            {
                // Only the message box form is answered; DialogResult.Yes accepts the update,
                // which then starts the updater and closes the program.
                if (dialog.GetType().Name != "MessageBoxForm")
                    return false;
                dialog.DialogResult = DialogResult.Yes;
                return true;
            });

            // Run has returned, so the program has closed; the updater it started must now be
            // running with this process's id.
            var updater = HelperProgram.Started("Updater.exe");
            // The updater is given the updates address with "NewRelease/" appended.
            Assert.Equal(Brand.Current.GetAddressOfUpdates(false) + "NewRelease/", updater.Arguments[0]);
            // Nothing has been installed into the test's own base folder.
            Assert.False(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "plugins", "p.dll")));
            // The updater is run again from a copy in the site's program folder, for an ended
            // process, and must exit with code 0.
            Assert.Equal(0, updater.EndForProgramEnded(site.ProgramFolder));
            Assert.Equal("p", File.ReadAllText(Path.Combine(site.ProgramFolder, "plugins", "p.dll")));
            // The program run after the update runs on its own once the updater has ended.
            Assert.True(SpinWait.SpinUntil(() => !Directory.Exists(installerRun), 10000));
        }

        [Fact]
        public void APluginIsInstalledAndRemovedThroughThePluginManager()
        {
            // The feed holds the package Alpha 1.0.0 that the test installs and then removes.
            using var feed = new TestFeed();
            feed.Pack("Alpha", "1.0.0");
            // The plug-in install location is inside the feed's content folder, so removing the
            // feed also removes what was installed.
            var plugins = Path.Combine(feed.Content, "plugins");
            var configFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Content.config");
            var shipped = File.ReadAllText(configFile);
            // Content.config is replaced so that the client reads from the feed's server and knows
            // only Alpha 1.*; finally writes the shipped text back.
            File.WriteAllText(configFile, $"<ClientConfiguration><Source>{feed.Server.Address}</Source><Tags /><Packages><Package>" +
                $"<Id>Alpha</Id><Version>1.*</Version><InstallLocation>{plugins}</InstallLocation></Package></Packages></ClientConfiguration>");
            try
            {
                MainWindow.Run(async (kernel, form) =>
                {
                    // The content client is taken from the kernel, which reads the rewritten
                    // config.
                    var client = kernel.Get<IContentClient>();
                    var all = new AllPluginsListViewModel("all", client);
                    var installed = new InstalledPluginsListViewModel("installed", client);
                    try
                    {
                        // Both lists load asynchronously, so the test waits until neither is busy
                        // before reading them.
                        Assert.True(await MainWindow.Until(() => !all.IsBusy && !installed.IsBusy));
                        var alpha = all.Plugins.Single();
                        Assert.Empty(installed.Plugins);
                        // Only selected plug-ins are set up, so Alpha is selected before
                        // SetupCommand runs.
                        alpha.IsSelected = true;

                        await ((IAsyncRelayCommand)all.SetupCommand).ExecuteAsync(null);
                        // The installed list refreshes on its own after setup, so the test waits
                        // for its one entry.
                        Assert.True(await MainWindow.Until(() => installed.Plugins.Count == 1));

                        Assert.True(alpha.IsInstalled);
                        // The readme from the package must be in Alpha's folder under the install
                        // location.
                        Assert.Equal("Alpha 1.0.0", File.ReadAllText(Path.Combine(plugins, "Alpha", "readme.txt")));

                        await ((IAsyncRelayCommand)installed.Plugins.Single().RemoveCommand).ExecuteAsync(null);

                        Assert.False(alpha.IsInstalled);
                        Assert.False(Directory.Exists(Path.Combine(plugins, "Alpha")));
                        // The client itself must report no installed packages, not just the view
                        // models.
                        Assert.Empty(await client.InstalledPackages());
                    }
                    finally
                    {
                        // UnregisterAll drops any registrations these view models hold on the
                        // process-wide default messenger, which outlives this test.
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

        /// <summary>
        /// At its first start a new release copies the plug-ins that its Content.config names and it
        /// lacks from the add-on folder of the release before it, also when that one has an older
        /// major version.
        /// </summary>
        [Fact]
        public void APluginOfThePreviousMajorReleaseIsCopiedAtTheFirstStart()
        {
            // The release before this one is laid out as <Major - 1>.9 under the common
            // application data path; with major 3 that is "2.9".
            var previous = Path.Combine(Brand.Current.CommonApplicationDataPath, $"{ProgramVersion.Major - 1}.9");
            var previousAddOns = Path.Combine(previous, "AddOn");
            // Beta's folder and its package.info are written as an installed add-on of that
            // release.
            Directory.CreateDirectory(Path.Combine(previousAddOns, "Beta"));
            File.WriteAllText(Path.Combine(previousAddOns, "Beta", "readme.txt"), "Beta 1.0.0");
            File.WriteAllText(Path.Combine(previousAddOns, "Beta.package.info"),
                "<package><metadata><id>Beta</id><version>1.0.0</version></metadata></package>");
            var addOns = NativeMethods.AddOnDirectoryFullPath;
            // Whether the add-on folder existed decides how much of it finally removes.
            var existed = Directory.Exists(addOns);
            var configFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Content.config");
            var shipped = File.ReadAllText(configFile);
            // The config names Beta 1.* with install location ".", so Beta counts as a plug-in
            // that this release should have and lacks.
            File.WriteAllText(configFile, "<ClientConfiguration><Source>http://127.0.0.1:5000/</Source><Tags /><Packages><Package>" +
                "<Id>Beta</Id><Version>1.*</Version><InstallLocation>.</InstallLocation></Package></Packages></ClientConfiguration>");
            // Clearing the flag makes this start count as the first, which is when plug-ins are
            // copied; the flag is set again once the copy is done.
            Properties.Settings.Default.PluginsCopied = false;
            try
            {
                MainWindow.Run(async (kernel, form) =>
                {
                    Assert.True(await MainWindow.Until(() => Properties.Settings.Default.PluginsCopied));
                    Assert.True(File.Exists(Path.Combine(addOns, "Beta.package.info")));
                    Assert.Equal("Beta 1.0.0", File.ReadAllText(Path.Combine(addOns, "Beta", "readme.txt")));
                });
                // The clean-up helper that starts as the program ends is found and ended here, so
                // it does not outlive the test.
                HelperProgram.Started("AddonCleanUp.exe").EndForProgramEnded();
            }
            finally
            {
                File.WriteAllText(configFile, shipped);
                Directory.Delete(previous, true);
                // If the add-on folder was already there, only Beta's files go; otherwise the
                // folder this test created goes entirely.
                if (existed)
                {
                    if (Directory.Exists(Path.Combine(addOns, "Beta")))
                        Directory.Delete(Path.Combine(addOns, "Beta"), true);
                    File.Delete(Path.Combine(addOns, "Beta.package.info"));
                }
                else if (Directory.Exists(addOns))
                    Directory.Delete(addOns, true);
            }
        }

        /// <summary>
        /// An add-on installed in the add-on folder gives its menu item, which runs its command; the
        /// program loads it from a run-time copy of the folder, which AddonCleanUp.exe, started as
        /// the program ends, removes once the program's process has ended.
        /// </summary>
        [Fact]
        public void AnAddOnsMenuItemRunsItsCommandAndItsRunTimeCopyIsRemovedAfterTheProgram()
        {
            var addOns = NativeMethods.AddOnDirectoryFullPath;
            var existed = Directory.Exists(addOns);
            // The test assembly is copied into its own add-on folder, so the program finds
            // MenuAddOn through its export attribute.
            var folder = Path.Combine(addOns, nameof(MenuAddOn));
            Directory.CreateDirectory(folder);
            File.Copy(typeof(MenuAddOn).Assembly.Location, Path.Combine(folder, Path.GetFileName(typeof(MenuAddOn).Assembly.Location)), true);
            Properties.Settings.Default.PluginsCopied = false;
            // The run-time copy is named after the add-on folder with "_rtc_" and this process's
            // id; with id 4242 it is "<add-on folder>_rtc_4242".
            var runTimeCopy = addOns + "_rtc_" + Process.GetCurrentProcess().Id;
            try
            {
                MainWindow.Run(async (kernel, form) =>
                {
                    NCommand item = null;
                    // Menu items from add-ons appear after start-up, so the test waits for the
                    // item with the add-on's title and keeps it.
                    Assert.True(await MainWindow.Until(() => (item = MenuCommands(form).FirstOrDefault(c => c.Properties.Text == MenuAddOn.Title)) != null));

                    item.PerformClick();

                    // Clicking the item runs ExecuteCommand, which leaves the host version in
                    // AppDomain data under the title; it must equal the program's version.
                    Assert.Equal(ProgramVersion, AppDomain.CurrentDomain.GetData(MenuAddOn.Title));
                    Assert.True(item.Properties.BeginGroup);
                });

                var cleanUp = HelperProgram.Started("AddonCleanUp.exe");
                // The clean-up helper must get the run-time copy's path as its only argument after
                // the process id.
                Assert.Equal(new[] { runTimeCopy }, cleanUp.Arguments);
                Assert.True(Directory.Exists(runTimeCopy));
                // The run-time copy still exists while the helper waits and is gone once the
                // helper has run for an ended process.
                cleanUp.EndForProgramEnded();
                Assert.False(Directory.Exists(runTimeCopy));
            }
            finally
            {
                // Removes only the test's add-on folder if the add-on folder was already there,
                // otherwise the whole folder.
                Directory.Delete(existed ? folder : addOns, true);
                // If the clean-up did not run, the run-time copy is removed here.
                if (Directory.Exists(runTimeCopy))
                    Directory.Delete(runTimeCopy, true);
            }
        }

        /// <summary>
        /// An add-on as the program finds it in its add-on folder: a command processor that gives
        /// its menu item and runs its command.
        /// </summary>
        [Export(typeof(ICommandProcessor))]
        public sealed class MenuAddOn : ICommandProcessor
        {
            /// <summary>
            /// The title is both the menu item's text and the AppDomain data key that
            /// ExecuteCommand writes, which is how the test finds the item and reads the result.
            /// </summary>
            internal const string Title = "Test add-on";
            /// <summary>
            /// A new id is made each time the type is loaded; it goes out with the menu item.
            /// </summary>
            private static readonly Guid CommandId = Guid.NewGuid();

            public CommandResult Handle(Command command)
            {
                switch (command)
                {
                    // Gives the menu item: its id, the title and a description.
                    case GetMenuItemCommand _:
                        return new GetMenuItemResult(CommandId, Title, "runs the test add-on");
                    // Leaves the host version where the test can read it back.
                    case ExecuteCommand execute:
                        AppDomain.CurrentDomain.SetData(Title, execute.HostVersion);
                        return SuccessfulResult.Instance;
                    // Answers any other command with an ErrorResult carrying
                    // NotSupportedException.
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
            /// <summary>
            /// Each site gets its own folder under temp/UpdatesJobsTests, so sites never share
            /// files; Dispose deletes it.
            /// </summary>
            private readonly string _root = Path.Combine(Path.GetTempPath(), "UpdatesJobsTests", Guid.NewGuid().ToString("N"));
            private readonly StaticFileServer _server;

            public UpdateSite()
            {
                Directory.CreateDirectory(ProgramFolder);
                Directory.CreateDirectory(ServerFolder);
                // Serving on the port from OnlineServerAddress sends the program's requests to
                // this folder.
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
                // A build of this release is served under Updates/<Major>.<Minor>.
                var release = Path.Combine(ServerFolder, "Updates", $"{ProgramVersion.Major}.{ProgramVersion.Minor}");
                // The NewRelease config offers Setup.exe at the running version itself, so there
                // is nothing newer to take.
                Write(Path.Combine(ServerFolder, "Updates", "NewRelease", ConfigFileName), $"File: Setup.exe 0 PostExecutable; Version: {ProgramVersion}\r\n");
                // Each config line gives a file, its MD5 and, for the installer, PostExecutable
                // and a version; here Build + 1 makes it a newer build of the same release.
                Write(Path.Combine(release, ConfigFileName),
                    $"File: Setup.exe {Md5("setup")} PostExecutable; Version: {ProgramVersion.Major}.{ProgramVersion.Minor}.{ProgramVersion.Build + 1}.0\r\n" +
                    $"File: plugins/p.dll {Md5("p")}\r\n");
                Write(Path.Combine(release, "Setup.exe"), "setup");
                // The served text may differ from "p" while the config keeps the MD5 of "p", which
                // is how the failing update is made.
                Write(Path.Combine(release, "plugins", "p.dll"), served);
            }

            /// <summary>
            /// A release of the next major version: a plug-in and its installer, here the add-on
            /// clean-up, which run after the update removes the given folder.
            /// </summary>
            public void OfferNewRelease(string installerRun)
            {
                var release = Path.Combine(ServerFolder, "Updates", "NewRelease");
                // The installer offered is a copy of AddonCleanUp.exe from the test's base folder,
                // with its MD5 taken from those bytes.
                var installer = File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AddonCleanUp.exe"));
                // CommandArguments pass int.MaxValue and the given folder to the installer; the
                // version Major + 1 makes this a new release.
                Write(Path.Combine(release, ConfigFileName),
                    $"File: Setup.exe {Md5(installer)} PostExecutable; CommandArguments: {int.MaxValue} {installerRun}; Version: {ProgramVersion.Major + 1}.0.0.0\r\n" +
                    $"File: plugins/p.dll {Md5(Encoding.UTF8.GetBytes("p"))}\r\n");
                File.WriteAllBytes(Path.Combine(release, "Setup.exe"), installer);
                Write(Path.Combine(release, "plugins", "p.dll"), "p");
            }

            /// <summary>
            /// One component of each category of the online library, in its folder with the
            /// category's config.xml: a device template as 004 writes it, and a macro, an ST function
            /// and an ST function block whose library files hold their metadata as the program
            /// writes it; the device's and the macro's metadata are also served on their own.
            /// </summary>
            public List<(string Folder, string FileName, Guid UniqueId)> OfferComponents()
            {
                // Each component gets fresh GUIDs, so repeated runs never meet an earlier copy in
                // the local library.
                var macro = new MacroMetaData
                {
                    Name = "Mixer", UniqueId = Guid.NewGuid(), ModificationId = Guid.NewGuid(), GroupName = "Mixers"
                };
                var function = new ExportedFunctionMetaDataStoreModel
                {
                    Screenshot = null, Name = "Scale", Tags = new string[0], HasPassword = false, ModificationDateTime = DateTime.Now,
                    ModificationLabel = Guid.NewGuid(),
                    MetaData = new FunctionMetaDataStoreModel { FunctionUniqueId = Guid.NewGuid(), VariableNames = new string[0], VariableDescriptions = new string[0] }
                };
                var block = new ExportedFunctionBlockMetaDataStoreModel
                {
                    Screenshot = null, Name = "Pid", Tags = new string[0], HasPassword = false, ModificationDateTime = DateTime.Now,
                    ModificationLabel = Guid.NewGuid(),
                    MetaData = new FunctionBlockMetaDataStoreModel { FunctionBlockUniqueId = Guid.NewGuid(), VariableNames = new string[0], VariableDescriptions = new string[0] }
                };
                var device = new DeviceMetaData { Name = "Pump", UniqueId = Guid.NewGuid(), ModificationId = Guid.NewGuid(), GroupName = "Pumps" };
                // The device template and its metadata are packed by the template serializer,
                // which gives the .dvtpe file's bytes.
                var serializer = new DeviceTemplateSerializer();
                serializer.Add(new DeviceStoreModel(new DeviceTemplateStoreModel { Version = 2, UniqueId = device.UniqueId, VariableModels = new VariableStoreModel[0] },
                    DeviceMetaDataStoreModel.From(device.CreateSnapshot())));
                // These converters handle the image and the macro's inputs and outputs; both the
                // macro's metadata and the ST metadata are written with them.
                var json = new JsonSerializerOptions { Converters = { new InfrastructureLayer.Adapters.Serialization.JsonConverters.ImageConverter(),
                    new InfrastructureLayer.Adapters.Serialization.JsonConverters.MacroInputConverter(),
                    new InfrastructureLayer.Adapters.Serialization.JsonConverters.MacroOutputConverter() } };

                // The macro's metadata bytes are used twice: inside its library file and as the
                // separate .json file served beside it.
                var macroMetaData = JsonSerializer.SerializeToUtf8Bytes(LibraryMacroMetaDataStoreModel.From(macro), json);

                return new List<(string, string, Guid)>
                {
                    Offer("Macroes", new OnlineMacro { UniqueId = macro.UniqueId, ModificationId = macro.ModificationId, Name = macro.Name, GroupName = macro.GroupName },
                        ".tple", Library(macroMetaData), macroMetaData),
                    Offer("NetDevices", new OnlineLibraryNetDevice { UniqueId = device.UniqueId, ModificationId = device.ModificationId, Name = device.Name, GroupName = device.GroupName },
                        ".dvtpe", serializer.Serialize().ToArray(), JsonSerializer.SerializeToUtf8Bytes(DeviceMetaDataStoreModel.From(device.CreateSnapshot()))),
                    Offer("StFunctions", new OnlineStFunction { UniqueId = function.MetaData.FunctionUniqueId, ModificationLabel = function.ModificationLabel, Name = function.Name, GroupName = "Math" },
                        ".fst", Library(JsonSerializer.SerializeToUtf8Bytes(function, json))),
                    Offer("StFunctionBlocks", new OnlineStFunctionBlock { UniqueId = block.MetaData.FunctionBlockUniqueId, ModificationLabel = block.ModificationLabel, Name = block.Name, GroupName = "Control" },
                        ".fbst", Library(JsonSerializer.SerializeToUtf8Bytes(block, json)))
                };

                // A library file here is a zip with one entry named "MetaData" that holds the
                // metadata bytes.
                static byte[] Library(byte[] metaData) =>
                    Zipper.Compress(new ZipEntryBuilder().AddEntry("MetaData", new MemoryStream(metaData)).GetResult());
            }

            private (string Folder, string FileName, Guid UniqueId) Offer<T>(string folder, T component, string extension, byte[] file, byte[] metaData = null)
                where T : ComponentManagerOnlineEntity
            {
                // The name gains a new GUID, so every call gives a new file, for example "Mixer-"
                // followed by 32 hex digits and ".tple".
                component.FileName = component.Name + "-" + Guid.NewGuid().ToString("N") + extension;
                Directory.CreateDirectory(Path.Combine(ServerFolder, folder));
                File.WriteAllBytes(Path.Combine(ServerFolder, folder, component.FileName), file);
                // When metadata is given it is written as the file name plus ".json", and
                // FileMetaData is set to that name.
                if (metaData != null)
                    File.WriteAllBytes(Path.Combine(ServerFolder, folder, component.FileMetaData = component.FileName + ".json"), metaData);
                // config.xml is overwritten with a list of this one component, so each category
                // folder lists exactly what was last offered to it.
                using var config = File.Create(Path.Combine(ServerFolder, folder, "config.xml"));
                new XmlSerializer(typeof(List<T>)).Serialize(config, new List<T> { component });
                return (folder, component.FileName, component.UniqueId);
            }

            /// <summary>
            /// The update window's check finds the update and runs it; the updater that the program
            /// starts installs it into the program's folder. Gives the files it ended with.
            /// </summary>
            public IList<Jalmenex.Updater.Parameter> CheckAndRunUpdate()
            {
                // Updates are downloaded to their own folder under the site's root and installed
                // into ProgramFolder.
                var updater = new Updater(ProgramFolder, Path.Combine(_root, "download"));
                // The check at start is turned off (its notification is a WPF window, which does not
                // show under Mono); the update window checks.
                Microsoft.Win32.Registry.SetValue(NativeMethods.KeyUserData, "IsUpdates", bool.FalseString);
                try
                {
                    // The second argument rebinds IRunUpdateService to the updater, so RunUpdate
                    // installs in-process instead of starting a separate program.
                    MainWindow.Run(async (kernel, form) =>
                    {
                        var check = new CheckUpdatesViewModel(form.Presenter, kernel.Get<IRunUpdateService>(), kernel.Get<IStartProcessService>(), form);

                        await check.CheckAsync();
                        // The view model's Status is the failure message if no critical update is
                        // found.
                        Assert.True(check.IsCriticalUpdateFound, check.Status);
                        check.RunUpdate();

                        Assert.True(check.IsNeedCloseApplication);
                        // WhenAny against a 30-second delay must finish with the updater's task;
                        // the delay finishing first fails the assertion.
                        Assert.Same(updater.Completed.Task, await Task.WhenAny(updater.Completed.Task, Task.Delay(TimeSpan.FromSeconds(30))));
                    }, kernel => kernel.Rebind<IRunUpdateService>().ToConstant(updater));
                }
                finally
                {
                    // The start-up check is switched back on even if the update fails.
                    Microsoft.Win32.Registry.SetValue(NativeMethods.KeyUserData, "IsUpdates", bool.TrueString);
                }

                // The task has already completed by now; Result gives the per-file list, or throws
                // if the install failed.
                return updater.Completed.Task.Result;
            }

            public void Dispose()
            {
                // The server is stopped before the folder it serves is deleted.
                _server.Dispose();
                Directory.Delete(_root, true);
            }

            private static void Write(string path, string text)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, text);
            }

            private static string Md5(string text) => Md5(Encoding.UTF8.GetBytes(text));

            /// <summary>
            /// BitConverter.ToString gives pairs such as "AB-CD", so removing the dashes leaves 32
            /// upper-case hex digits.
            /// </summary>
            private static string Md5(byte[] bytes) => BitConverter.ToString(MD5.Create().ComputeHash(bytes)).Replace("-", string.Empty);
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

            /// <summary>
            /// Starts the install without waiting and reports success at once; the outcome arrives
            /// through Completed.
            /// </summary>
            public bool Run(string address, IWindow mainForm)
            {
                var loader = new LoaderOfUpdates(address, _downloadFolder);
                // TrySetResult leaves Completed unchanged if it has already been set by a fault,
                // and the reverse holds for TrySetException.
                loader.AllTasksCompleted += (_, e) => Completed.TrySetResult(e.List);
                _ = Install(loader);
                return true;
            }

            /// <summary>
            /// The updater's progress text is ignored.
            /// </summary>
            public void SetText(string text)
            {
            }

            /// <summary>
            /// The config must be loaded before Run installs into the program folder. Any exception
            /// faults Completed, so CheckAndRunUpdate's wait ends with it and does not wait for the
            /// timeout.
            /// </summary>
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

        /// <summary>
        /// The main window's popups, as the program shows them, keeping the view model of the update
        /// that the last update popup offers.
        /// </summary>
        private sealed class UpdatePopups : IPopupNotifyService
        {
            /// <summary>
            /// Every call is passed on to the form's own service, so the program's popups keep
            /// working.
            /// </summary>
            private readonly IPopupNotifyService _popups;

            public UpdatePopups(IPopupNotifyService popups) => _popups = popups;

            public UpdateMessageViewModel Update { get; private set; }

            IPopupMessageView IPopupNotifyService.ShowUpdateMessage(UpdateMessageItem messageItem, Image image)
            {
                // The real popup is shown first, then its DataContext is read by reflection and
                // kept as the update view model.
                var view = _popups.ShowUpdateMessage(messageItem, image);
                Update = (UpdateMessageViewModel)view.GetType().GetProperty("DataContext").GetValue(view);
                return view;
            }

            void IPopupNotifyService.ShowMessageOnce(MessageItem messageItem, Image image) => _popups.ShowMessageOnce(messageItem, image);

            void IPopupNotifyService.ShowWarningMessageOnce(MessageItem messageItem) => _popups.ShowWarningMessageOnce(messageItem);

            void IPopupNotifyService.ShowInformationMessages(IEnumerable<InformationMessageItem> informationMessages) =>
                _popups.ShowInformationMessages(informationMessages);

            void IPopupNotifyService.ShowSystemMessage(MessageItem messageItem, bool isAutoHide, Image image) =>
                _popups.ShowSystemMessage(messageItem, isAutoHide, image);
        }

        /// <summary>
        /// A helper program that the program started from its folder with its process id as the
        /// first argument, found among the machine's processes (Linux's /proc), with its other arguments.
        /// </summary>
        private sealed class HelperProgram
        {
            private readonly int _id;
            private readonly string _path;

            private HelperProgram(int id, string path, string[] arguments)
            {
                _id = id;
                _path = path;
                Arguments = arguments;
            }

            public string[] Arguments { get; }

            /// <summary>
            /// Tries up to 50 times, 100 ms apart after the first try, until exactly one process
            /// matches; the assertions then report how many matched.
            /// </summary>
            public static HelperProgram Started(string fileName)
            {
                var self = Process.GetCurrentProcess().Id.ToString();
                // A process just started may still show this one's command line until it has loaded its program.
                List<HelperProgram> started = null;
                for (var wait = 0; wait < 50 && started?.Count != 1; wait++)
                {
                    Thread.Sleep(wait == 0 ? 0 : 100);
                    // Reads the command line of every numeric /proc entry and drops items up to
                    // the one named fileName, so an interpreter in front of it is skipped. The
                    // entry matches when the next item is this process's id; for example "host
                    // /app/Updater.exe 4242 addr" gives path /app/Updater.exe and arguments
                    // ["addr"].
                    started = Directory.GetDirectories("/proc").Select(Path.GetFileName).Where(id => id.All(char.IsDigit))
                        .Select(id => (Id: int.Parse(id), CommandLine: CommandLine(id).SkipWhile(item => Path.GetFileName(item) != fileName).ToArray()))
                        .Where(item => item.CommandLine.Length > 1 && item.CommandLine[1] == self)
                        .Select(item => new HelperProgram(item.Id, item.CommandLine[0], item.CommandLine.Skip(2).ToArray())).ToList();
                }
                Assert.True(started.Count == 1, $"{fileName} started {started.Count} times");
                // The helper must have been started from the test's base folder.
                Assert.Equal(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName), Path.GetFullPath(started[0]._path));
                return started[0];
            }

            /// <summary>
            /// Ends the helper, which waits for this process, and runs it again from the given folder
            /// (a copy of its program and the files beside it) with the same arguments for a process
            /// that ends at once; gives its exit code.
            /// </summary>
            public int EndForProgramEnded(string folder = null)
            {
                using (var helper = Process.GetProcessById(_id))
                {
                    // The helper must still be running, since it waits for the program's process;
                    // it is then killed so it can be run again.
                    Assert.False(helper.HasExited, "the helper did not wait for the program");
                    helper.Kill();
                }
                var program = _path;
                if (folder != null)
                {
                    // With a folder given, the helper and the updater library's DLL are copied
                    // there and the helper is run from that copy.
                    foreach (var file in new[] { Path.GetFileName(_path), "Jalmenex.Updater.dll" })
                        File.Copy(Path.Combine(Path.GetDirectoryName(_path), file), Path.Combine(folder, file), true);
                    program = Path.Combine(folder, Path.GetFileName(_path));
                }
                // "sleep 0" is started and waited for, so its id belongs to a process that has
                // already ended.
                using var ended = Process.Start(new ProcessStartInfo("sleep", "0") { UseShellExecute = false });
                ended.WaitForExit();
                // The ended process's id takes the first place and the original arguments follow,
                // each in quotes; id 5150 with ["a"] gives "\"5150\" \"a\"".
                var arguments = string.Join(" ", new[] { ended.Id.ToString() }.Concat(Arguments).Select(item => "\"" + item + "\""));
                using var rerun = Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false });
                // The rerun gets 30 seconds to end before the test fails.
                Assert.True(rerun.WaitForExit(30000), "the helper did not end");
                return rerun.ExitCode;
            }

            private static string[] CommandLine(string id)
            {
                try
                {
                    // cmdline separates arguments with NUL and ends with one; the trailing NUL is
                    // trimmed before splitting.
                    return File.ReadAllText($"/proc/{id}/cmdline").TrimEnd('\0').Split('\0');
                }
                catch (IOException)
                {
                    // A process that ends while being read gives an empty command line, which
                    // never matches.
                    return new string[0];
                }
            }
        }

        /// <summary>
        /// The lines of the component manager's log.
        /// </summary>
        private static string Log(Control form) =>
            string.Join("|", MainWindow.Controls(form).OfType<ListBox>().SelectMany(box => box.Items.Cast<object>().Select(box.GetItemText)));

        /// <summary>
        /// Walks the whole control tree; for each menu bar it flattens its commands depth-first,
        /// each followed by its nested commands.
        /// </summary>
        private static IEnumerable<NCommand> MenuCommands(Control control)
        {
            IEnumerable<NCommand> All(IEnumerable<NCommand> commands) => commands.SelectMany(c => new[] { c }.Concat(All(c.Commands)));
            return control.Controls.Cast<Control>().SelectMany(c => (c is NMenuBar bar ? All(bar.Commands) : Enumerable.Empty<NCommand>()).Concat(MenuCommands(c)));
        }
    }
}
