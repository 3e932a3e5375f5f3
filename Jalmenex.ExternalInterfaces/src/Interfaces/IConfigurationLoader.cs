using System.Threading;

namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// Loads the configuration of the project into the device.
    /// </summary>
    public interface IConfigurationLoader
    {
        void LoadWithoutProtectionParameter(ref int valueProgress, IDeviceCommunication deviceCommunication, CancellationToken cancellationToken);
    }
}
