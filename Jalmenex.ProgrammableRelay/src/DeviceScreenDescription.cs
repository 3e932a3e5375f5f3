using System;

namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// A screen of the device that a module of its own edits: the library of the module and the
    /// class in it.
    /// </summary>
    [Serializable]
    public class DeviceScreenDescription
    {
        /// <summary>
        /// File of the library, relative to the program folder.
        /// </summary>
        public string Library { get; set; }

        public string ClassName { get; set; }
    }
}
