/*
 * Loads the module factory by class name from the assembly that holds InterfaceLoraModel. It lets
 * the factory build the default interface against a TestHost, then checks the single interface and
 * device the host received.
 */
using System.Linq;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.InterfaceLora.Domain;
using Jalmenex.ProgrammableRelay.Series200;
using Xunit;

namespace Jalmenex.InterfaceLora.Tests
{
    public sealed class InterfaceLoraModuleTests
    {
        [Fact]
        public void TheFactoryLoadedByClassName_CreatesTheDefaultInterfaceWithItsDevice()
        {
            // BufferStartAddress and BufferMaxSize become the device's register range.
            // BufferMaxSize is a count, so the range is 100 to 100 + 10 - 1 = 109.
            var description = new LoraInterfaceDescription
            {
                Library = "Jalmenex.InterfaceLora.dll",
                ClassName = "Jalmenex.InterfaceLora.Infrastructure.Details.InterfaceLoraModuleFactory",
                CanAdd = true,
                CanNotifyOnPowerLoss = true,
                BufferStartAddress = 100,
                BufferMaxSize = 10
            };
            var host = new TestHost();

            var factory = ModuleLoader.Resolve<IInterfaceModuleFactory>(
                typeof(InterfaceLoraModel).Assembly.Location, description.ClassName);
            var module = factory.CreateInterfaceModule(description, host);
            module.CreateDefaultInterface();

            var model = Assert.IsType<InterfaceLoraModel>(Assert.Single(host.Interfaces));
            // Slot 2 comes from TestHost.GetFreeSlotNumber, which always returns 2.
            Assert.Equal(2, model.SlotNumber);
            // The interface's NotifyOnPowerFail is expected to follow the description's
            // CanNotifyOnPowerLoss.
            Assert.True(model.NetworkParameters.NotifyOnPowerFail);
            var device = Assert.IsType<LoraDeviceModel>(model.GetModelChildren().Single());
            Assert.Equal(1u, device.Address);
            Assert.Equal(100u, device.RegisterAddressRange.StartAddress);
            Assert.Equal(109u, device.RegisterAddressRange.EndAddress);
            Assert.True(module.CanAdd);
        }
    }
}
