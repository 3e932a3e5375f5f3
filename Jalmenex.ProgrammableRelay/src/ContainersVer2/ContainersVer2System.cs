using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Jalmenex.ProgrammableRelay.Properties;

namespace Jalmenex.ProgrammableRelay.ContainersVer2
{
    /// <summary>
    /// Family of the devices whose settings live in containers of the second version and whose
    /// program is built by the family's own tools.
    /// </summary>
    [Serializable]
    public class ContainersVer2System : DeviceFamily
    {
        public ContainersVer2System()
        {
            VersionContainers = 2;
        }

        /// <summary>
        /// File that links the containers with each other, in the family's folder.
        /// </summary>
        public string LinkFileName { get; set; }

        /// <summary>
        /// Tool that builds the program of the device, in the family's folder.
        /// </summary>
        public string ProgramBuilderFileName { get; set; }

        /// <summary>
        /// Version of the pack of tools that the family's files need.
        /// </summary>
        public string UtilsPacketVersion { get; set; }

        /// <summary>
        /// File of the descriptions of the inputs and outputs; empty when the family has none.
        /// </summary>
        public string InputOutputDescriptionFileName { get; set; }

        public string VisualizationContainerName { get; set; }

        /// <summary>
        /// Containers of the discrete inputs and outputs; empty for a family whose inputs and
        /// outputs are not linked with the logic.
        /// </summary>
        public string DiscreteInputContainerName { get; set; }

        public string DiscreteOutputContainerName { get; set; }

        /// <summary>
        /// Module that edits the parameters of the containers.
        /// </summary>
        public string ContainerParametersModuleName { get; set; }

        public int UserProgramMaxSize { get; set; }

        /// <summary>
        /// Address of the firmware in the memory of the device, as its description writes it.
        /// </summary>
        public string FirmwareAddress { get; set; }

        /// <summary>
        /// Parameter that holds the slot of an extension module.
        /// </summary>
        public string SlotParameterId { get; set; }

        public string ProgramCryptKeyParameterId { get; set; }

        public string ProgramCrcParameterId { get; set; }

        /// <summary>
        /// Parameters of the logic container that hold the name, version, number and group of
        /// the project's algorithm.
        /// </summary>
        public string AlgorithmNameParameterId { get; set; }

        public string AlgorithmVersionParameterId { get; set; }

        public string AlgorithmNumberParameterId { get; set; }

        public string AlgorithmGroupParameterId { get; set; }

        /// <summary>
        /// Offset of the key of the program in the file that the device gets.
        /// </summary>
        public string AlgorithmKeyAddress { get; set; }

        /// <summary>
        /// Registers of the device that hold its bus address and its IP address.
        /// </summary>
        public int DeviceAddressStartRegister { get; set; }

        public int DeviceAddressEndRegister { get; set; }

        public int DeviceIpAddressStartRegister { get; set; }

        public int DeviceIpAddressEndRegister { get; set; }

        /// <summary>
        /// Groups of the extension modules that the devices of the family take.
        /// </summary>
        public List<string> CompatibleModuleClasses { get; set; } = new List<string>();

        public List<InterfaceDescription> DeviceInterfaces { get; set; } = new List<InterfaceDescription>();

        /// <summary>
        /// Function blocks that the devices run, with their numbers in the device.
        /// </summary>
        public List<FbNumber> FbNumbers { get; set; } = new List<FbNumber>();

        /// <summary>
        /// What the information about a connected device shows of its containers; null when only
        /// its name, version and factory number.
        /// </summary>
        public DeviceInformationOptionalParameters DeviceInformationOptionalParameters { get; set; }

        /// <summary>
        /// File that describes the parameters of the container with the given name.
        /// </summary>
        public string GetDetailDescriptorFileName(string containerName)
        {
            return GetContainerDescriptionByName(containerName)?.DetailDescriptorFileName
                ?? throw new InvalidOperationException(string.Format(Resources.ContainerByNameNotFound, containerName));
        }

        /// <summary>
        /// Paths of the files of the containers of the family, under the given folder of devices.
        /// </summary>
        public IEnumerable<string> GetSupportedContainerTemplateFileNames(string devicesPath)
        {
            return ContainerDescriptions.Select(item => Path.Combine(devicesPath, BaseDirectory ?? string.Empty, item.DetailDescriptorFileName));
        }
    }
}
