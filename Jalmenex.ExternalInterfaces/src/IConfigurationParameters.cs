using System.Collections.Generic;

namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Object that adds parameters to the configuration written to the device.
    /// </summary>
    public interface IConfigurationParameters
    {
        IEnumerable<IParameter> GetConfigurationParameters();

        /// <summary>
        /// Throws when the device cannot take the parameters.
        /// </summary>
        void ValidateParameters(IDeviceCommunication deviceCommunication);
    }
}
