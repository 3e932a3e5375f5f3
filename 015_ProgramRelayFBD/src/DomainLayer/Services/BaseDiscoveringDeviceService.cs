/*
 * Abstract base for discovering a device on a serial port. Subclasses supply blocking and
 * asynchronous discovery and pick the service that switches between devices, and they share one
 * helper that puts the same timeout on both directions of the port.
 */
using System.IO.Ports;
using System.Threading;
using System.Threading.Tasks;
using ProgramRelayFBD.DomainLayer.Helper;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.Services
{
    /// <summary>
    /// Доменный сервис добавления устройства.
    /// </summary>
    internal abstract class BaseDiscoveringDeviceService : IDiscoveringDeviceService
    {
        #region Methods: Public

        public abstract bool DiscoverDevice(Device device);
        
        public abstract Task<bool> DiscoverDeviceAsync(Device device, CancellationToken cancellationToken);

		public abstract BaseSwitchToEachDeviceService DetectSwitchingDeviceService(Device device, DeviceDescription deviceDescription);

		#endregion

        #region Methods: Protected

		/// <summary>
		/// Sets read and write to the same timeout in milliseconds, so a stalled operation fails
		/// with a timeout instead of blocking indefinitely.
		/// </summary>
		protected static void SetTimeout(SerialPort serialPort, int timeout)
        {
            serialPort.ReadTimeout = timeout;
            serialPort.WriteTimeout = timeout;
        }

        #endregion
    }
}
