using System.Collections.Generic;
using Jalmenex.ProgrammableRelay.LowLevelStructures.MasterModbusStructures;

namespace Jalmenex.ProgrammableRelay.Helper
{
    /// <summary>
    /// What the generator asks of the open project.
    /// </summary>
    public interface IUserInterfaceFacade
    {
        IGeneratorFacade GeneratorFacade { get; }

        /// <summary>
        /// The Modbus masters of the interfaces of the project that poll devices.
        /// </summary>
        IEnumerable<MasterModbusInfo> GetMasterModbusInfos(CompositeGenerator generator);

        /// <summary>
        /// The extension modules of the project, each with its description among the given ones.
        /// </summary>
        IEnumerable<ExtensionModuleInfo> GetDeviceModuleInfos(DeviceDescription deviceDescription,
            IEnumerable<DeviceDescription> moduleDescriptions, CompositeGenerator compositeGenerator);

        /// <summary>
        /// Value from which the checksum of the program starts.
        /// </summary>
        uint GetCrcInitialiValue();

        /// <summary>
        /// Bytes of the memory of the device that the visualization takes with its data and
        /// constants.
        /// </summary>
        int GetVisualizationAllocatedSize(ICollection<byte> visualizationData, ICollection<byte> constantData);
    }
}
