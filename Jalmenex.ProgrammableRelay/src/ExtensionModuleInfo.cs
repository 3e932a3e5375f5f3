using System;
using Jalmenex.ProgrammableRelay.LowLevelStructures;

namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// An extension module of the device: what the device is told of it, its description and its
    /// settings; null settings for a module that takes none.
    /// </summary>
    public sealed class ExtensionModuleInfo
    {
        public ExtensionModuleInfo(DeviceModuleStructure structure, DeviceDescription description, BaseModuleParameters parameters)
        {
            Structure = structure ?? throw new ArgumentNullException(nameof(structure));
            Description = description ?? throw new ArgumentNullException(nameof(description));
            Parameters = parameters;
        }

        public DeviceModuleStructure Structure { get; }

        public DeviceDescription Description { get; }

        public BaseModuleParameters Parameters { get; }
    }
}
