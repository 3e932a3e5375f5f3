/*
 * Contract for supplying configuration parameters and validating them against an
 * IDeviceCommunication instance.
 */
namespace ProgramRelayFBD
{
    using System.Collections.Generic;
    using Jalmenex.ExternalInterfaces;

    public interface IConfigurationParameters
    {
        IEnumerable<IParameter> GetConfigurationParameters();
        void ValidateParameters(IDeviceCommunication deviceCommunication);
    }
}
