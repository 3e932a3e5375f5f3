using System;

namespace Jalmenex.ProgrammableRelay.Containers
{
    /// <summary>
    /// A settings container of the device: its id, name and the file that describes it.
    /// </summary>
    [Serializable]
    public class ContainerDescription
    {
        public int Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// File that describes the parameters of the container, in the family's folder.
        /// </summary>
        public string DetailDescriptorFileName { get; set; }

        /// <summary>
        /// Bytes of the system retain memory that the container takes before any variable.
        /// </summary>
        public int InitialSystemRetainValue { get; set; }

        /// <summary>
        /// Bytes of the system RAM that the container takes before any variable.
        /// </summary>
        public int InitialSystemRamValue { get; set; }
    }
}
