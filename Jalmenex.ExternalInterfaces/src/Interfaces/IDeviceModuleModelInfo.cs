using System;
using System.Collections.Generic;

namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// Extension module of the device in one of its slots, with the ids of the inputs and outputs
    /// that it adds to the program.
    /// </summary>
    public interface IDeviceModuleModelInfo : IModelInfo
    {
        Guid UniqueId { get; }

        string Name { get; }

        /// <summary>
        /// Hardware name of the module, matched against the Dev of the module descriptions.
        /// </summary>
        string HardwareDev { get; }

        uint SlotNumber { get; set; }

        List<Guid> InputIdentificators { get; }

        List<Guid> OutputIdentificators { get; }
    }
}
