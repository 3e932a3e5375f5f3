using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Jalmenex.General;
using Jalmenex.ProgrammableRelay.Containers;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using Jalmenex.ProgrammableRelay.Series200;

namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// What the program knows of a device model: its family, memory, inputs and outputs, the
    /// elements it runs and what it supports. Read from the description file of the device.
    /// </summary>
    [Serializable]
    [XmlRoot("DeviceDescription")]
    public class DeviceDescription
    {
        /// <summary>
        /// Resource of the source that describes every service variable.
        /// </summary>
        private const string ServiceVariableDescriptionsResource = "ServiceVariables.xml";

        public int Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Hardware id of the device model.
        /// </summary>
        public string Dev { get; set; }

        /// <summary>
        /// Devices of one group can take each other's projects.
        /// </summary>
        public string GroupName { get; set; }

        /// <summary>
        /// Product line of the device, by which the devices are grouped when one is chosen.
        /// </summary>
        public string DeviceLine { get; set; }

        /// <summary>
        /// Picture of the device, as a resource name of its package.
        /// </summary>
        public string Image { get; set; }

        /// <summary>
        /// Code page in which the device keeps its strings.
        /// </summary>
        public int CodePage { get; set; }

        public ushort LoaderDeviceVersion { get; set; }

        public ushort LoaderVersion { get; set; }

        /// <summary>
        /// Loader versions of the devices of the model by the major version of their firmware.
        /// </summary>
        public List<LoaderDeviceVersionDescription> RealLoaderDeviceVersions { get; set; } = new List<LoaderDeviceVersionDescription>();

        /// <summary>
        /// Address of the program in the memory of the device and the size, in blocks of 8 bytes,
        /// of one frame that writes it.
        /// </summary>
        public int StartingAddress { get; set; }

        public int FrameBlocks { get; set; }

        [XmlElement(typeof(DefaultSystem))]
        [XmlElement(typeof(ContainersVer2System))]
        [XmlElement(typeof(Series200System))]
        public DeviceFamily DeviceFamily { get; set; }

        public Architecture Architecture { get; set; } = new Architecture();

        public MasterModbusDescription MasterModbus { get; set; }

        public int InputCount { get; set; }

        public int AnalogueInputCount { get; set; }

        public int OutputCount { get; set; }

        public int AnalogueOutputCount { get; set; }

        public List<InOutDescription> InputDescriptions { get; set; } = new List<InOutDescription>();

        public List<InOutDescription> OutputDescriptions { get; set; } = new List<InOutDescription>();

        /// <summary>
        /// Elements that only some devices run.
        /// </summary>
        public List<ItemElements> listElements { get; set; } = new List<ItemElements>();

        /// <summary>
        /// Names of the service variables of the device.
        /// </summary>
        public List<string> ServiceVariables { get; set; } = new List<string>();

        public int SlotCount { get; set; }

        public int ExtensionSlotCount { get; set; }

        public TypeCalibration TypeCalibration { get; set; }

        /// <summary>
        /// Name of the page that a new project of this device opens on.
        /// </summary>
        public string HomePage { get; set; }

        /// <summary>
        /// How the device restarts after a write, as the strategy factory reads it.
        /// </summary>
        public string RebootDeviceStrategy { get; set; }

        /// <summary>
        /// Type name of the factory of the input and output elements, when the device has its own.
        /// </summary>
        public string DeviceInputOutputFactory { get; set; }

        public bool CanFloat { get; set; }

        public bool CanString { get; set; }

        public bool CanSetKey { get; set; }

        public bool CanSetTime { get; set; }

        public bool CanFilterInput { get; set; }

        public bool IsScpProtocolSupported { get; set; }

        public bool StSupported { get; set; }

        public bool HasExtendedDevParameter { get; set; }

        public static DeviceDescription LoadDescription(Stream stream)
        {
            return LoadDescription(stream, DeviceDescriptionSerializer.CreateInstance());
        }

        public static DeviceDescription LoadDescription(Stream stream, XmlSerializer serializer)
        {
            return (DeviceDescription)serializer.Deserialize(stream);
        }

        /// <summary>
        /// True when the device has memory of the given kind.
        /// </summary>
        public static bool ExistTypeStorage(DeviceDescription description, StorageType storageType)
        {
            return description?.Architecture?.StorageDescriptions.Any(item => item.StorageType == storageType) == true;
        }

        /// <summary>
        /// The loader version of the devices of this model that run firmware of the given major
        /// version; false, and 0, when the description names none.
        /// </summary>
        public bool FindRealLoaderDeviceVersion(uint majorVersion, out ushort loaderDeviceVersion)
        {
            var found = RealLoaderDeviceVersions.FirstOrDefault(item => item.MajorVersion == majorVersion);
            loaderDeviceVersion = found?.LoaderDeviceVersion ?? 0;
            return found != null;
        }

        /// <summary>
        /// Descriptions of the service variables of the device, from the list of all service
        /// variables that the source keeps.
        /// </summary>
        public IEnumerable<VariableDescription> GetServiceVariableDescriptions(ISourceData source)
        {
            using (var stream = source.GetResource(ServiceVariableDescriptionsResource))
            {
                if (stream == null)
                {
                    return Enumerable.Empty<VariableDescription>();
                }

                var serializer = new XmlSerializer(typeof(List<VariableDescription>), new XmlRootAttribute("ServiceVariables"));
                var descriptions = (List<VariableDescription>)serializer.Deserialize(stream);
                return descriptions.Where(item => ServiceVariables.Contains(item.Name)).ToList();
            }
        }

        public int GetDiscreteInputCount() => InputCount;

        public int GetAnalogInputCount() => AnalogueInputCount;

        public int GetDiscreteOutputCount() => OutputCount;

        public int GetAnalogOutputCount() => AnalogueOutputCount;

        /// <summary>
        /// Numbers the inputs in their order, from 0.
        /// </summary>
        public void AssignInputVariableIndexes()
        {
            for (int i = 0; i < InputDescriptions.Count; i++)
            {
                InputDescriptions[i].VariableIndex = i;
            }
        }

        /// <summary>
        /// Numbers the outputs in their order, from 0.
        /// </summary>
        public void AssignOutputVariableIndexes()
        {
            for (int i = 0; i < OutputDescriptions.Count; i++)
            {
                OutputDescriptions[i].VariableIndex = i;
            }
        }

        /// <summary>
        /// A copy that shares nothing with this description.
        /// </summary>
        public DeviceDescription Clone()
        {
            var serializer = DeviceDescriptionSerializer.CreateInstance();
            using (var stream = new MemoryStream())
            {
                serializer.Serialize(stream, this);
                stream.Position = 0;
                return LoadDescription(stream, serializer);
            }
        }

        /// <summary>
        /// A copy for the device that runs the loader of the given version.
        /// </summary>
        public DeviceDescription ChangeLoaderDeviceVersion(ushort loaderDeviceVersion)
        {
            var clone = Clone();
            clone.LoaderDeviceVersion = loaderDeviceVersion;
            return clone;
        }

        public override string ToString() => Name;
    }
}
