using System.Collections.Generic;

namespace Jalmenex.ProgrammableRelay.Helper
{
    /// <summary>
    /// What the generator asks of the open project.
    /// </summary>
    public interface IUserInterfaceFacade
    {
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
