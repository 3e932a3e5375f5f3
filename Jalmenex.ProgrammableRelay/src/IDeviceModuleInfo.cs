using System;
using System.Collections.Generic;

namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// An extension module in a slot of the device, as the program sees it: its slot and the count
    /// of its inputs and outputs.
    /// </summary>
    public interface IDeviceModuleInfo
    {
        /// <summary>
        /// Ids of the elements of the scheme that stand for the inputs and the outputs of the
        /// module.
        /// </summary>
        List<Guid> InputIdentificators { get; }

        List<Guid> OutputIdentificators { get; }

        /// <summary>
        /// Slot of the module, from 0.
        /// </summary>
        uint SlotNumber { get; }

        int DiscreteInputCount { get; }

        int AnalogInputCount { get; }

        int DiscreteOutputCount { get; }

        int AnalogOutputCount { get; }
    }
}
