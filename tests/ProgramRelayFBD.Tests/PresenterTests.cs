using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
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
            macroes.AddChild(new NMaster(new NRectangleShape(), Nevron.GraphicsCore.NGraphicsUnit.Pixel, "Macro1", ""));
            macroes.AddChild(new NMaster(new NRectangleShape(), Nevron.GraphicsCore.NGraphicsUnit.Pixel, "macro3", ""));
            browser.OpenLibraryGroup(macroes).Name = "Macroes";
            var presenter = new LibraryPresenter(new LibraryView(), new DeviceDescriptor(), browser, null, null,
                null, null, new ProgressViewModel(), null, null, null, null);

            Assert.Equal("Macro2", presenter.GetUniqueMacroName());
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
