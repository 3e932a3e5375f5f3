/*
 * Reads a Modbus device's identification strings into Dev, Ver and SerialNumber, for subclasses
 * that supply the ModbusMaster and slave address. Each attempt builds a new ModbusConnection with
 * an MxDesCrypter and a 16-wide string converter, then reads three fixed addresses in order.
 * Failures go into Dev.Error. The blocking variant swallows every exception, while the
 * asynchronous one lets cancellation and port-level errors reach the caller.
 */
using Modbus.Device;
using System.IO.Ports;
using System.Threading;
using System.Threading.Tasks;
using Jalmenex.General;
using Jalmenex.MxProtocolCommon.Connections;
using Jalmenex.MxProtocolCommon.Cryptography;
using Jalmenex.MxProtocolCommon.DataConverters;
using System;
using ProgramRelayFBD.DomainLayer.Helper;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.Services
{
    /// <summary>
    /// Доменный сервис добавления устройства.
    /// </summary>
    internal abstract class DiscoverModbusDeviceService : IDiscoveringDeviceService 
    {
        #region Methods: Protected

        /// <summary>
        /// Result blocks on each read and wraps any failure in AggregateException, so
        /// GetBaseException records the innermost message. Reads stop at the first failure and
        /// earlier fields keep their new values; for example, if the second read fails, Dev is set
        /// and Ver is unchanged.
        /// </summary>
        protected bool DiscoverDevice(Device device, byte deviceAddress, ModbusMaster modbusMaster)
        {
            var modbusConnection = new ModbusConnection(deviceAddress, new MxDesCrypter());
            var stringConverter = new StringConverter(16);

            try
            {
                device.Dev.Value = modbusConnection.ReadParameter(modbusMaster, 0xF000, 16, stringConverter, CancellationToken.None).Result;
                device.Ver.Value = modbusConnection.ReadParameter(modbusMaster, 0xF010, 16, stringConverter, CancellationToken.None).Result;
                device.SerialNumber = modbusConnection.ReadParameter(modbusMaster, 0xF084, 16, stringConverter, CancellationToken.None).Result;
                return true;
            }
            catch (Exception exception)
            {
                device.Dev.Error = exception.GetBaseException().Message;
                return false;
            }
        }

        protected virtual async Task<bool> DiscoverDeviceAsync(Device device, byte deviceAddress, ModbusMaster modbusMaster, CancellationToken cancellationToken)
        {
            var modbusConnection = new ModbusConnection(deviceAddress, new MxDesCrypter());
            var stringConverter = new StringConverter(16);
            try
            {
                // OperationCanceledException from this check is not caught by the
                // AggregateException handler, so cancellation between reads reaches the caller.
                // The serial-number read has no check before it and relies only on the token it
                // receives.
                cancellationToken.ThrowIfCancellationRequested();
                var deviceParameter = device.Dev;
                deviceParameter.Value = await modbusConnection.ReadParameter(modbusMaster, 0xF000, 16, stringConverter, cancellationToken).WithAggregatedExceptions();

                cancellationToken.ThrowIfCancellationRequested();
                var versionParameter = device.Ver;
                versionParameter.Value = await modbusConnection.ReadParameter(modbusMaster, 0xF010, 16, stringConverter, cancellationToken).WithAggregatedExceptions();

                var currentDevice = device;
                currentDevice.SerialNumber = await modbusConnection.ReadParameter(modbusMaster, 0xF084, 16, stringConverter, cancellationToken).WithAggregatedExceptions();

                return true;
            }
            catch (AggregateException e)
            {
                // After cancellation, failures return false without touching Dev.Error.
                if (cancellationToken.IsCancellationRequested)
                {
                    return false;
                }
                
                var innerException = e.Flatten().GetBaseInnerException();

                var deviceParameter = device.Dev;
                // A SlaveException is reported with the generic connection-error resource; any
                // other base exception contributes its own message.
                deviceParameter.Error = innerException is Modbus.SlaveException ? Properties.Resources.DeviceConnectionError : innerException.Message;
                
                // Port-level failures are rethrown after Dev.Error is set. Only the direct
                // InnerException is tested here, not the flattened one.
                if (e.InnerException is InvalidOperationException || e.InnerException is System.IO.IOException)
                {
                    throw;
                }

                return false;
            }
        }

		/// <summary>
		/// Ignores the description, so every Modbus device gets single-device switching.
		/// </summary>
		public BaseSwitchToEachDeviceService DetectSwitchingDeviceService(Device device, DeviceDescription deviceDescription)
		{
			return new SwitchToSingleDeviceService(device);
		}

        #endregion

        #region Methods: Public

        public abstract bool DiscoverDevice(Device device);

        public abstract Task<bool> DiscoverDeviceAsync(Device device, CancellationToken cancellationToken);

        #endregion
    }
}
