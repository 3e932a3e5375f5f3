using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Jalmenex.ProgrammableRelay.Containers;

namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// Family of devices that share the way their program is built and their settings are kept.
    /// </summary>
    [Serializable]
    public abstract class DeviceFamily
    {
        /// <summary>
        /// Version of the settings containers of the family; 0 for a family without them.
        /// </summary>
        public int VersionContainers { get; set; }

        /// <summary>
        /// Size of the memory that the program may use for its variables.
        /// </summary>
        public int MaxRamSize { get; set; }

        /// <summary>
        /// True for a family whose devices take extension modules.
        /// </summary>
        public bool IsSupportedModules { get; set; }

        /// <summary>
        /// Folder of the family's files, relative to the device folder of the program.
        /// </summary>
        public string BaseDirectory { get; set; }

        /// <summary>
        /// File of the family's logic container, in its folder.
        /// </summary>
        public string LogicFileName { get; set; }

        /// <summary>
        /// Settings containers of the devices of the family.
        /// </summary>
        public List<ContainerDescription> ContainerDescriptions { get; set; } = new List<ContainerDescription>();

        /// <summary>
        /// Display of the devices; null for devices without one.
        /// </summary>
        [XmlElement(typeof(GraphicsDisplay))]
        public Display Display { get; set; }

        /// <summary>
        /// Screens of the devices that modules of their own edit.
        /// </summary>
        public List<DeviceScreenDescription> DeviceScreens { get; set; } = new List<DeviceScreenDescription>();

        /// <summary>
        /// True for a family whose devices have a display, so that the program loads the module of
        /// the visualization for them.
        /// </summary>
        public bool HasVisualizationModule() => Display != null;

        /// <summary>
        /// The family as the given kind; throws when it is of another kind.
        /// </summary>
        public T To<T>() where T : DeviceFamily
        {
            return this as T ?? throw new InvalidCastException(GetType().Name + " is not " + typeof(T).Name + ".");
        }

        public ContainerDescription GetContainerDescriptionByName(string containerName)
        {
            return ContainerDescriptions.FirstOrDefault(item =>
                string.Equals(item.Name, containerName, StringComparison.OrdinalIgnoreCase));
        }
    }
}
