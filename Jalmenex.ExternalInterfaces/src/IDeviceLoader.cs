using System.IO;
using System.Threading;

namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Writes the configuration and the program stream to the device and shows the progress.
    /// </summary>
    public interface IDeviceLoader
    {
        int GetConfigurationParametersCount();

        void SetProgressMaxValue(int value);

        /// <summary>
        /// Writes the configuration with the project protection parameter; the progress value
        /// grows by one for each parameter.
        /// </summary>
        void WriteConfiguration(ref int valueProgress, IDeviceCommunication deviceCommunication, CancellationToken cancellationToken);

        void WriteConfigurationWithoutProtectionParameter(ref int valueProgress, IDeviceCommunication deviceCommunication, CancellationToken cancellationToken);

        void WriteStreamToDevice(Stream framesStream, IDeviceCommunication deviceCommunication);
    }
}
