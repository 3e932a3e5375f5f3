/*
 * Loads the bundled device descriptions of relay targets and extension modules from SourceData. It
 * checks that they are consistent with each other and with what the program relies on. Dev keys
 * must be unique and lower-case, and input and output lists must match their counts. Every module
 * a target takes must be described. Interface descriptions must name library classes that resolve
 * and build working interface modules.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.InterfaceRs485.Models;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Series200;
using Xunit;

namespace Jalmenex.ExternalData.Tests
{
    public class DeviceDescriptionsTests
    {
        /// <summary>
        /// Each stream must be non-null and is disposed once its description is loaded. ToList
        /// forces all of this to happen before the method returns.
        /// </summary>
        private static List<DeviceDescription> Load(IEnumerable<Stream> streams)
        {
            var serializer = DeviceDescriptionSerializer.CreateInstance();
            return streams.Select(item =>
            {
                Assert.NotNull(item);
                using (item)
                    return DeviceDescription.LoadDescription(item, serializer);
            }).ToList();
        }

        [Fact]
        public void TargetIsReadWithWhatTheProgramAsksOfTheRelay()
        {
            var targets = Load(new SourceData().GetTargets());

            // The device target repository lower-cases the name a connected relay reports before
            // looking it up.
            var relay = targets.Single(item => item.Dev == "PR200-24.2".ToLowerInvariant());
            Assert.Equal("PR200-24.2", relay.Name);
            Assert.Equal("PR200", relay.DeviceLine);
            var family = Assert.IsType<Series200System>(relay.DeviceFamily);
            Assert.IsType<Rs485InterfaceDescription>(Assert.Single(family.DeviceInterfaces));
            Assert.Equal((8, 8), (relay.InputCount, relay.OutputCount));
            Assert.Equal(2, relay.SlotCount);
            Assert.True(relay.CanSetKey && relay.CanSetTime);
            // The lookup with 2 must succeed and report the description's own LoaderDeviceVersion.
            Assert.True(relay.FindRealLoaderDeviceVersion(2, out var loaderDeviceVersion));
            Assert.Equal(relay.LoaderDeviceVersion, loaderDeviceVersion);
            Assert.True(DeviceDescription.ExistTypeStorage(relay, StorageType.Retain));
            Assert.Contains(targets, item => item.Dev == "macro");
        }

        [Fact]
        public void EveryTargetAndModuleIsFoundUnderItsDevAndListsEachOfItsInputsAndOutputs()
        {
            var descriptions = Load(new SourceData().GetTargets()).Concat(Load(new SourceData().GetModuleTargets())).ToList();

            // Targets and modules are merged before counting, so a Dev shared by a target and a
            // module also fails.
            Assert.Equal(descriptions.Count, descriptions.Select(item => item.Dev).Distinct().Count());
            Assert.All(descriptions, item =>
            {
                Assert.Equal(item.Dev, item.Dev.ToLowerInvariant());
                // Analogue channels are listed in the same collections as discrete ones, so each
                // list's length is the sum of both counts.
                Assert.Equal(item.InputCount + item.AnalogueInputCount, item.InputDescriptions.Count);
                Assert.Equal(item.OutputCount + item.AnalogueOutputCount, item.OutputDescriptions.Count);
            });
        }

        [Fact]
        public void EveryModuleThatATargetTakesIsDescribed()
        {
            var modules = Load(new SourceData().GetModuleTargets()).Select(item => item.Dev).ToList();
            var taken = Load(new SourceData().GetTargets()).Select(item => item.DeviceFamily).OfType<Series200System>()
                .SelectMany(item => item.DeviceModules).Select(item => item.HardwareDev).ToList();

            Assert.NotEmpty(taken);
            // Module names are compared ignoring case, because HardwareDev is not required to be
            // lower-case like Dev.
            Assert.All(taken, item => Assert.Contains(item, modules, StringComparer.OrdinalIgnoreCase));
        }

        [Fact]
        public void LoraInterfaceNamesTheFactoryOfTheLoraModule()
        {
            var interfaces = Load(new SourceData().GetTargets()).Select(item => item.DeviceFamily).OfType<Series200System>()
                .SelectMany(item => item.DeviceInterfaces).OfType<LoraInterfaceDescription>().ToList();

            Assert.NotEmpty(interfaces);
            // Library is taken relative to the test's base directory. Resolve must find the named
            // class as an IInterfaceModuleFactory.
            Assert.All(interfaces, item => Assert.NotNull(ModuleLoader.Resolve<IInterfaceModuleFactory>(
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, item.Library), item.ClassName)));
        }

        [Fact]
        public void Rs485InterfaceNamesTheFactoryOfTheModuleThatMakesItsModel()
        {
            var interfaces = Load(new SourceData().GetTargets()).Select(item => item.DeviceFamily).OfType<Series200System>()
                .SelectMany(item => item.DeviceInterfaces).OfType<Rs485InterfaceDescription>().ToList();

            Assert.NotEmpty(interfaces);
            Assert.All(interfaces, item =>
            {
                // The module is created with null as its second argument.
                var module = ModuleLoader.Resolve<IInterfaceModuleFactory>(
                    Path.Combine(AppDomain.CurrentDomain.BaseDirectory, item.Library), item.ClassName).CreateInterfaceModule(item, null);

                // A model made for slot 1 must be an InterfaceRs485Model that keeps slot number 1.
                // CanAdd and CanRemove must mirror the description.
                var model = Assert.IsType<InterfaceRs485Model>(module.CreateModel(1));
                Assert.Equal(1, model.SlotNumber);
                Assert.Equal((item.CanAdd, item.CanRemove), (module.CanAdd, module.CanRemove));
            });
        }
    }
}
