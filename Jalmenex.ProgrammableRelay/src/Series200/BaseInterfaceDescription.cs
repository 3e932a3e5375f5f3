namespace Jalmenex.ProgrammableRelay.Series200
{
    /// <summary>
    /// Description of an interface slot module of a device: the library and class of its
    /// interface module and how it takes a slot.
    /// </summary>
    public abstract class BaseInterfaceDescription
    {
        /// <summary>
        /// File of the interface module library, relative to the program folder.
        /// </summary>
        public string Library { get; set; }

        /// <summary>
        /// Full name of the module factory class in the library.
        /// </summary>
        public string ClassName { get; set; }

        public InterfaceType InterfaceType { get; set; }

        public bool HasFixedSlotNumber { get; set; }

        public int FixedSlotNumber { get; set; }

        public bool CanAdd { get; set; }

        public bool CanRemove { get; set; }

        public bool ShouldAddByDefault { get; set; }
    }
}
