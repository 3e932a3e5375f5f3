using System;

namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// The loader version of the devices of a model that run firmware of the given major version.
    /// </summary>
    [Serializable]
    public class LoaderDeviceVersionDescription
    {
        public uint MajorVersion { get; set; }

        public ushort LoaderDeviceVersion { get; set; }
    }
}
