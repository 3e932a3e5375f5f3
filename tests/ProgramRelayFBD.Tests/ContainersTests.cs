/*
 * Checks the container side of a program build with DescriptionItem trees and device descriptions
 * built in code, and reads the results back as node positions, addresses, parameter locations or
 * the serialized text of the link file. One test runs a shell script from the shared device folder
 * as the program builder, so it needs sh and chmod, and it deletes its script and data file even
 * when an assertion fails. The private repository classes at the end answer only the one or two
 * calls their test needs, each from the descriptions handed to its constructor, and throw
 * NotSupportedException for every other call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Containers;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.Details;
using ProgramRelayFBD.InfrastructureLayer.Details.ContainersVer2;
using Xunit;

namespace ProgramRelayFBD.Tests
{
    public class ContainersTests
    {
        /// <summary>
        /// "Build program for device": the program builder of the device runs in the device folder
        /// and writes default.prg into the output folder; the program reads that file as the
        /// program image, and an image larger than the device takes is refused.
        /// </summary>
        [Fact]
        public async Task ProgramBuilderOfTheDeviceMakesTheProgramFile()
        {
            // Both folders must exist before the script runs, since it is stored in one and writes
            // into the other.
            Directory.CreateDirectory(JalmenexLogicFolderPath.JalmenexLogicBinDevicePath);
            Directory.CreateDirectory(JalmenexLogicFolderPath.JalmenexLogicOutputPath);
            // A fresh name each run keeps this script and its .dat file apart from other files in
            // the shared device folder.
            var builderName = "builder-" + Guid.NewGuid().ToString("N") + ".sh";
            var builderPath = Path.Combine(JalmenexLogicFolderPath.JalmenexLogicBinDevicePath, builderName);
            // The builder of the test joins the containers of the device folder into one image.
            File.WriteAllText(builderPath,
                "#!/bin/sh\ncat *.dat > \"" + Path.Combine(JalmenexLogicFolderPath.JalmenexLogicOutputPath, "default.prg") + "\"\n");
            // These four bytes are what the script copies into default.prg, so they are the image
            // the test expects back.
            File.WriteAllBytes(Path.Combine(JalmenexLogicFolderPath.JalmenexLogicBinDevicePath, builderName + ".dat"), new byte[] { 1, 2, 3, 4 });
            // The script is made executable, and the test waits for chmod to finish before the
            // builder is started.
            System.Diagnostics.Process.Start("chmod", "+x \"" + builderPath + "\"").WaitForExit();
            try
            {
                var runBuilder = new RunProgramBuilderFile(new ReadFromFileService());

                // A limit of 4 matches the 4-byte image and is accepted; the same image against a
                // limit of 3 below must raise CompilerException.
                var prgFile = await runBuilder.Run(new ContainersVer2System { ProgramBuilderFileName = builderName, UserProgramMaxSize = 4 });
                Assert.Equal(new byte[] { 1, 2, 3, 4 }, prgFile.Data);

                await Assert.ThrowsAsync<CompilerException>(() =>
                    runBuilder.Run(new ContainersVer2System { ProgramBuilderFileName = builderName, UserProgramMaxSize = 3 }));
            }
            finally
            {
                // Cleanup runs in finally, so a failed assertion still removes both files from the
                // device folder.
                File.Delete(builderPath);
                File.Delete(builderPath + ".dat");
            }
        }

        /// <summary>
        /// Inputs and outputs of the bus are linked with the parameters of their containers: those
        /// of a module take the container instance named by the module's position on the bus, and
        /// the inputs that share one parameter make one index range.
        /// </summary>
        [Fact]
        public void InputsOfTheBusAreLocatedInTheContainersOfTheirDevices()
        {
            var main = new DeviceDescription();
            main.InputDescriptions.Add(new InOutDescription { ContainerName = "DI", ParameterId = 10 });
            // A second input with no container name or parameter, so the main device has two
            // inputs and an index past them below finds nothing.
            main.InputDescriptions.Add(new InOutDescription());
            main.AssignInputVariableIndexes();
            var module = new DeviceDescription();
            module.InputDescriptions.Add(new InOutDescription { ContainerName = "AI", ParameterId = 7 });
            module.InputDescriptions.Add(new InOutDescription { ContainerName = "AI", ParameterId = 8 });
            // Two inputs share AI parameter 8; they form the range checked at the end, while the
            // input with parameter 7 stays outside it.
            module.InputDescriptions.Add(new InOutDescription { ContainerName = "AI", ParameterId = 8 });
            module.AssignInputVariableIndexes();
            // Positions are dictionary keys added out of order; the first part of each
            // GlobalVariableIndex below picks the device by that position.
            var bus = new Dictionary<DevicePositionOnBus, DeviceDescription>
            {
                { (DevicePositionOnBus)2, module },
                { (DevicePositionOnBus)0, main }
            };
            var locations = new FindContainerParameterLocationService(bus);

            Assert.Equal(new ParameterLocation("DI", 10), locations.FindByInputVariableIndex(new GlobalVariableIndex(0, 0)));
            // The module sits at position 2, so its parameter lives in the AI container instance
            // named for position 2, not in AI itself.
            Assert.Equal(new ParameterLocation(DescriptionItem.CreateInstanceContainerName("AI", 2), 8),
                locations.FindByInputVariableIndex(new GlobalVariableIndex(2, 2)));
            Assert.Null(locations.FindByInputVariableIndex(new GlobalVariableIndex(0, 5)));
            // Four inputs name a container, and the test expects three locations with a container
            // name among all input locations.
            Assert.Equal(3, locations.FindAllInputParameterLocations().Count(item => !string.IsNullOrEmpty(item.ContainerName)));

            // Asked from index 2 of the module, the range reaches back to index 1, the other input
            // with the same container and parameter, and stops before index 0, which has parameter
            // 7.
            var range = new GenerateVariableIndexRangeService(bus).GetInputIndexesRangeWithSameParameterLocation(locations, new GlobalVariableIndex(2, 2));
            Assert.Equal(new GlobalVariableIndex(2, 1), range.MinValue);
            Assert.Equal(new GlobalVariableIndex(2, 2), range.MaxValue);
        }

        /// <summary>
        /// A variable is found in a container by the node at its address whose property is
        /// writable for an input and not for an output.
        /// </summary>
        [Fact]
        public void VariableNodeIsFoundByAddressAndDirection()
        {
            var properties = new DescriptionItem("PROPERTIES");
            // Only WRITE differs between the two properties: YES marks the input property and NO
            // the output property.
            properties.Children.Add(new DescriptionItem("PROPERTY") { OpeningAttributes = "PR_IN" }.SetPropertyValue("WRITE", "YES"));
            properties.Children.Add(new DescriptionItem("PROPERTY") { OpeningAttributes = "PR_OUT" }.SetPropertyValue("WRITE", "NO"));
            var nodes = new DescriptionItem("NODE_KAT");
            nodes.Children.Add(Jalmenex.DeviceContainersVer2.Entities.NodeFactory.Create("OUT_001A", 0x1A, "PR_OUT", "DES_OUT_001A"));
            // Both nodes sit at 0x1A with the output node first, so the address alone cannot tell
            // them apart, and the returned position shows which one matched.
            nodes.Children.Add(Jalmenex.DeviceContainersVer2.Entities.NodeFactory.Create("IN_001A", 0x1A, "PR_IN", "DES_IN_001A"));
            var container = new ContainerDescriptor(new List<DescriptionItem> { properties, nodes });
            // Returns the position in the node list of the node that satisfies the specification
            // built from the location and this container, or -1 when none does, as the last check
            // shows.
            int FindNode(DomainLayer.ContainersVer2.Master.VariableLocation location) =>
                container.GetNodeCatalogs().GetItemWithChildren().FindNodeWithValueIndex(new NodeThatDescribeVariableSpecification(location, container).IsSatisfied);

            Assert.Equal(1, FindNode(DomainLayer.ContainersVer2.Master.VariableLocation.FromInputOffset(0x1A)));
            Assert.Equal(0, FindNode(DomainLayer.ContainersVer2.Master.VariableLocation.FromOutputOffset(0x1A)));
            // No node sits at 0x1C, so nothing matches.
            Assert.Equal(-1, FindNode(DomainLayer.ContainersVer2.Master.VariableLocation.FromInputOffset(0x1C)));
        }
        /// <summary>
        /// The nodes that the master Modbus container gets for the slave devices' variables take
        /// the addresses after its own inputs and outputs, each area on its own, aligned as the
        /// main device asks.
        /// </summary>
        [Fact]
        public void MasterContainerNodesTakeAddressesAfterItsOwnInputsAndOutputs()
        {
            var properties = new DescriptionItem("PROPERTIES");
            // The input property takes 4 bytes and the output property 2, so the master's own
            // areas end at 0x10 + 4 = 0x14 and 0x20 + 2 = 0x22.
            properties.Children.Add(new DescriptionItem("PROPERTY") { OpeningAttributes = "PR_IN" }.SetPropertyValue("WRITE", "YES").SetPropertyValue("SIZE", "4"));
            properties.Children.Add(new DescriptionItem("PROPERTY") { OpeningAttributes = "PR_OUT" }.SetPropertyValue("WRITE", "NO").SetPropertyValue("SIZE", "2"));
            var nodes = new DescriptionItem("NODE_KAT");
            nodes.Children.Add(Jalmenex.DeviceContainersVer2.Entities.NodeFactory.Create("IN_0", 0x10, "PR_IN", "DES_IN_0"));
            nodes.Children.Add(Jalmenex.DeviceContainersVer2.Entities.NodeFactory.Create("OUT_0", 0x20, "PR_OUT", "DES_OUT_0"));
            var master = new ContainerDescriptor(new List<DescriptionItem> { properties, nodes });
            // Alignment 4 of the main device rounds each new address up to a multiple of 4.
            var main = new DeviceDescription { Architecture = { Alignment = 4 } };
            var allocator = new MasterContainerInputOutputAddressAllocator(new DetermineBusyInputAndOutputAreasOfMasterContainer(),
                new MasterOnly(master), new MainDeviceOnly(main));

            // The allocator keeps its state between calls: 0x14 is free and aligned; that 1-byte
            // node ends at 0x15, which rounds up to 0x18 for the next input; the output area,
            // counted apart, goes from 0x22 up to 0x24; the next input follows the 4-byte node at
            // 0x18 at 0x1C, untouched by the output call.
            Assert.Equal(0x14, allocator.GetInputAddress(1));
            Assert.Equal(0x18, allocator.GetInputAddress(4));
            Assert.Equal(0x24, allocator.GetOutputAddress(2));
            Assert.Equal(0x1C, allocator.GetInputAddress(2));
        }

        /// <summary>
        /// Build program: each input and output of the device is linked with the logic node that
        /// names its own parameter (DES_IN_15 for parameter 15, not DES_IN_150), and an output that
        /// the logic does not use leaves the outputs after it linked.
        /// </summary>
        [Fact]
        public void InputsAndOutputsAreLinkedWithTheLogicNodesOfTheirParameters()
        {
            var main = new DeviceDescription();
            main.InputDescriptions.Add(new InOutDescription { ContainerName = "IO", ParameterId = 15 });
            // Input parameter 15 and output parameters 7 and 8 all live in the IO container.
            main.OutputDescriptions.Add(new InOutDescription { ContainerName = "IO", ParameterId = 7 });
            main.OutputDescriptions.Add(new InOutDescription { ContainerName = "IO", ParameterId = 8 });
            main.AssignInputVariableIndexes();
            main.AssignOutputVariableIndexes();
            var ioNodes = new DescriptionItem("NODE_KAT");
            var ioDescriptors = new DescriptionItem("DESCRIPTORS");
            // In the order 15, 7, 8 the IO nodes get positions 0, 1, 2, each at its parameter id
            // as address, and each descriptor has its M0x0d property set to that id.
            foreach (var id in new[] { 15, 7, 8 })
            {
                ioNodes.Children.Add(Jalmenex.DeviceContainersVer2.Entities.NodeFactory.Create("VAL_" + id, (ushort)id, "PR_U16", "DES_P" + id));
                ioDescriptors.Children.Add(new DescriptionItem("DESCRIPTOR") { OpeningAttributes = "DES_P" + id }.SetPropertyValue("M0x0d", id.ToString()));
            }
            var io = new ContainerDescriptor(new List<DescriptionItem> { new DescriptionItem("CONTAINER").SetPropertyValue("NAME", "IO"), ioNodes, ioDescriptors });
            var logicNodes = new DescriptionItem("NODE_KAT");
            // IN_150 is placed before IN_15, so a node matched by name prefix would be position 0;
            // the expected link below goes to position 1.
            logicNodes.Children.Add(Jalmenex.DeviceContainersVer2.Entities.NodeFactory.Create("IN_150", 0x10, "PR_IN", "DES_IN_150"));
            logicNodes.Children.Add(Jalmenex.DeviceContainersVer2.Entities.NodeFactory.Create("IN_15", 0x12, "PR_IN", "DES_IN_15"));
            // No logic node exists for output 7, yet output 8 after it must still be linked.
            logicNodes.Children.Add(Jalmenex.DeviceContainersVer2.Entities.NodeFactory.Create("OUT_8", 0x20, "PR_OUT", "DES_OUT_8"));
            var logic = ContainerDescriptor.CreateLogicContainer(new List<DescriptionItem> { new DescriptionItem("CONTAINER").SetPropertyValue("NAME", "Logic"), logicNodes });
            // Empty CONTAINERS and LINKS sections; the builder adds its links to these same items,
            // which are serialized below.
            var linkFile = new List<DescriptionItem> { new DescriptionItem("CONTAINERS"), new DescriptionItem("LINKS") };
            var builder = new ProgramRelayFBD.ApplicationLayer.ContainersVer2.ContainersProgramBuilder(new LinkFile(linkFile), new ProgramRelayFBD.DomainLayer.ContainersVer2.Services.FindNodeIndexService(),
                new FindContainerParameterLocationService(new Dictionary<DevicePositionOnBus, DeviceDescription> { { (DevicePositionOnBus)0, main } }), new OneContainer(io),
                null, null, new UniqueIdManager(100), null, new ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.MappingParameterRepository(new ProgramRelayFBD.InfrastructureLayer.Adapters.ProjectSettingsModelRepository()),
                null, new ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.StringIndexRepository(), new ProgramRelayFBD.DomainLayer.ContainersVer2.Services.FindNodeValueService(),
                null, new ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.VariableUniqueIdModificatorRepository());

            builder.BuildLogicContainerLinksByInputOutput(logic);

            // Serializes the link file in code page 1251, splits it on either line ending and
            // keeps only the lines between [LINKS] and [/LINKS].
            var links = System.Text.Encoding.GetEncoding(1251).GetString(Jalmenex.DeviceContainersVer2.Services.DescriptionItemSerializer.Serialize(linkFile).ToArray())
                .Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries).SkipWhile(line => line != "[LINKS]").Skip(1).TakeWhile(line => line != "[/LINKS]");
            // IO node 0 (parameter 15) goes to logic node 1 (IN_15), and logic node 2 (OUT_8) goes
            // to IO node 2 (parameter 8); each link is followed by a line to @STORAGE, and output
            // 7 gets none.
            Assert.Equal(new[] { "LINK<iO:0>=logic:1", "LINK<iO:0>=@STORAGE", "LINK<logic:2>=iO:2", "LINK<logic:2>=@STORAGE" }, links);
        }

        /// <summary>
        /// A container file saved again with items that cannot be written keeps what it held.
        /// </summary>
        [Fact]
        public void AContainerFileKeepsItsItemsWhenTheNextSaveFails()
        {
            // A new folder under the temp path for each run, so the file does not exist before the
            // first save.
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "DI.exp");
            var repository = new InfrastructureLayer.ContainersVer2.DescriptionItemFileRepository(new Jalmenex.DeviceContainersVer2.Services.DescriptionItemSerializer());
            repository.StoreToFile(new[] { new DescriptionItem("CONTAINER") }, file);
            // A null item makes the second save throw, and the load below must still find the one
            // CONTAINER from the first save.
            Assert.ThrowsAny<Exception>(() => repository.StoreToFile(new DescriptionItem[] { null }, file));
            Assert.Equal("CONTAINER", repository.LoadFromTemplateIfExist(file).Single().Tag);
        }

        private sealed class MasterOnly : IContainerRepository
        {
            private readonly ContainerDescriptor _master;

            public MasterOnly(ContainerDescriptor master) => _master = master;

            /// <summary>
            /// The master comes back only when the given specification accepts a container
            /// description with Id 4357, and an empty sequence otherwise.
            /// </summary>
            public IEnumerable<ContainerDescriptor> LoadContainersBySpecification(DomainTemplates.ISpecification<ContainerDescription> specification) =>
                specification.IsSatisfied(new ContainerDescription { Id = 4357 }) ? new[] { _master } : Array.Empty<ContainerDescriptor>();

            public ContainerDescriptor LoadContainerByName(string containerName) => throw new NotSupportedException();
            public ContainerDescriptor LoadContainerTemplateByName(string containerName) => throw new NotSupportedException();
            public ContainerDescriptor LoadLogicContainer() => throw new NotSupportedException();
            public void StoreContainer(ContainerDescriptor containerDescriptor) => throw new NotSupportedException();
            public void StoreLogicContainer(ContainerDescriptor logicDescriptor) => throw new NotSupportedException();
        }

        private sealed class OneContainer : IContainerRepository
        {
            private readonly ContainerDescriptor _container;

            public OneContainer(ContainerDescriptor container) => _container = container;

            /// <summary>
            /// Returns the same container for any name, so the builder finds the IO container
            /// whatever name it asks for.
            /// </summary>
            public ContainerDescriptor LoadContainerByName(string containerName) => _container;
            public IEnumerable<ContainerDescriptor> LoadContainersBySpecification(DomainTemplates.ISpecification<ContainerDescription> specification) => throw new NotSupportedException();
            public ContainerDescriptor LoadContainerTemplateByName(string containerName) => throw new NotSupportedException();
            public ContainerDescriptor LoadLogicContainer() => throw new NotSupportedException();
            public void StoreContainer(ContainerDescriptor containerDescriptor) => throw new NotSupportedException();
            public void StoreLogicContainer(ContainerDescriptor logicDescriptor) => throw new NotSupportedException();
        }

        private sealed class LinkFile : ILinkerDescriptionItemRepository
        {
            private readonly List<DescriptionItem> _items;

            public LinkFile(List<DescriptionItem> items) => _items = items;

            /// <summary>
            /// Hands back the test's own list, so the items the builder changes are the ones the
            /// test serializes.
            /// </summary>
            public IEnumerable<DescriptionItem> LoadLinkDescriptionItems() => _items;
            public Task<IEnumerable<DescriptionItem>> LoadLinkDescriptionItemsAsync() => throw new NotSupportedException();
            public void SaveLinkDescriptionItems(IEnumerable<DescriptionItem> logicDescriptionItems) => throw new NotSupportedException();
        }

        private sealed class MainDeviceOnly : IDeviceDescriptionRepository
        {
            private readonly DeviceDescription _main;

            public MainDeviceOnly(DeviceDescription main) => _main = main;

            public DeviceDescription LoadMainDeviceDescription() => _main;
            /// <summary>
            /// The main device is the only device on the bus.
            /// </summary>
            public IEnumerable<DeviceDescription> LoadAllDevicesDescription() => new[] { _main };
            public ContainersVer2System LoadMainDeviceFamily() => throw new NotSupportedException();
            public IEnumerable<ContainersVer2System> LoadAllDevicesFamilies() => throw new NotSupportedException();
            public DeviceDescription LoadDeviceDescriptionByDev(string dev) => throw new NotSupportedException();
        }
    }
}
