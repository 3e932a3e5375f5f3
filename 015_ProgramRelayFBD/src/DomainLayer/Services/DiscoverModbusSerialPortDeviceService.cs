/*
 * Binds Modbus discovery to one ModbusMaster given at construction. Before each call it sets the
 * master's transport read and write timeouts to 1500, then delegates to the base class with the
 * device's own address.
 */
using System.Threading;
using Modbus.Device;
using System.Threading.Tasks;

namespace ProgramRelayFBD.DomainLayer.Services
{
    /// <summary>
    /// Доменный сервис добавления устройства.
    /// </summary>
    internal sealed class DiscoverModbusSerialPortDeviceService : DiscoverModbusDeviceService
    {
        #region Constructors: Public

        public DiscoverModbusSerialPortDeviceService(ModbusMaster modbusMaster)
        {
            _modbusMaster = modbusMaster;
        }

        #endregion

        #region Methods: Public

        public override bool DiscoverDevice(Device device)
        {
            SetTimeout();

            // The address is cast to byte, so it must fit in 0 to 255 to reach the intended slave.
            return DiscoverDevice(device, (byte)device.AddressDevice, _modbusMaster);
        }
        public override async Task<bool> DiscoverDeviceAsync(Device device, CancellationToken cancellationToken)
        {
            SetTimeout();
            return await base.DiscoverDeviceAsync(device, (byte)device.AddressDevice, _modbusMaster, cancellationToken);
        }
        #endregion
        /// <summary>
        /// Changes settings on the master's transport, so they stay in effect for anything else
        /// using the same master afterwards.
        /// </summary>
        private void SetTimeout()
        {
            _modbusMaster.Transport.ReadTimeout = ReadWriteTimeout;
            _modbusMaster.Transport.WriteTimeout = ReadWriteTimeout;
        }
        #region Fields

        private readonly ModbusMaster _modbusMaster;
        private const int ReadWriteTimeout = 1500;
        #endregion
    }
}
