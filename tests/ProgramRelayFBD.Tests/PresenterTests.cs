using System;
using System.Collections.Generic;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Ninject;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.Presenters;
using Xunit;

namespace ProgramRelayFBD.Tests
{
    public class PresenterTests
    {
        [Fact]
        public void NewMacroGetsTheFirstNameThatNoMacroOfTheLibraryHas()
        {
            var browser = new NLibraryBrowser();
            var macroes = new LibraryDocumentBase();
            // The two names leave number 2 free, below the highest number present.
            macroes.AddChild(new NMaster(new NRectangleShape(), Nevron.GraphicsCore.NGraphicsUnit.Pixel, "Macro1", ""));
            macroes.AddChild(new NMaster(new NRectangleShape(), Nevron.GraphicsCore.NGraphicsUnit.Pixel, "macro3", ""));
            browser.OpenLibraryGroup(macroes).Name = "Macroes";
            // Only the view, device descriptor, browser and progress view model are real; every
            // other argument is null.
            var presenter = new LibraryPresenter(new LibraryView(), new DeviceDescriptor(), browser, null, null,
                null, null, new ProgressViewModel(), null, null, null, null);

            // Macro1 and macro3 are taken, so the first free number is 2; the test pins the first
            // gap, not one past the highest number.
            Assert.Equal("Macro2", presenter.GetUniqueMacroName());
        }

        /// <summary>
        /// The pipe's StoreProject command writes the program of the project file into the relay
        /// and answers with the command and the file.
        /// </summary>
        [Fact]
        public void PipeStoreProjectWritesTheProgramOfTheFileIntoTheRelay()
        {
            // A fresh name under the temp folder keeps runs from finding each other's files.
            var file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".owle");
            // The device is later pointed at relay.Port as read after Start, not at the 0 given
            // here.
            using var relay = new RelayStandIn.ModbusTcpRelay(0, "PR200-24.2", "2.0", "42");
            relay.Start();
            using var firmware = SerialJobsTests.InstallFirmware("2.0");
            var replies = new List<string>();
            // The save dialog is rebound to answer the temp file, so saving needs no dialog on
            // screen.
            MainWindow.Run(rebind: kernel => kernel.Rebind<ApplicationLayer.IShowSaveFileDialog>().ToConstant(new SchemeEditorJobsTests.SaveFileDialogAnswer(file)), job: async (kernel, form) =>
            {
                MainWindow.JoinStModule(kernel);
                await SerialJobsTests.FindRelayAsync(kernel, form, device =>
                {
                    device.IpAddress = "127.0.0.1";
                    device.TcpPort = (ushort)relay.Port;
                    device.ConnectionType = DomainLayer.ConnectionType.Ethernet;
                });
                // The project is saved first, so the file that StoreProject reads exists.
                await form.SerializationPresenter.SaveProject(form.GetProjectDocument(), true);

                // Each reply is handed to the callback, which collects it for the assertions
                // below.
                form.Presenter.GetStoreProjectCommand(file).Execute(replies.Add);

                Assert.True(await MainWindow.Until(() => replies.Count > 0), "no reply came");
                Assert.Equal(new[] { "StoreProject " + file }, replies);
                // Both a non-empty program and a nonzero load count are required, so a load with
                // no program fails.
                Assert.True(relay.Loader.Program.Count > 0 && relay.Loader.LoadCount > 0);
            });
        }

        private sealed class LibraryView : ILibraryView
        {
        }

        private sealed class DeviceDescriptor : IDeviceDescriptor
        {
            public DeviceDescription GetDeviceDescription() => new DeviceDescription();
        }
    }
}
