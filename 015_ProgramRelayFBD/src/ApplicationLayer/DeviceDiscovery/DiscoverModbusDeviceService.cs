/*
 * Reads three 16-unit string parameters from a device over Modbus and stores them on the given
 * Device, reporting whether the device answered. Both overloads build a ModbusConnection from the
 * device address and an MxDesCrypter, then read in a fixed order. The synchronous one blocks on
 * each read; the asynchronous one honours cancellation and rethrows some transport errors. A
 * switching service is then chosen from the device description's extension slot count.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Modbus;
using ProgramRelayFBD.DomainLayer.Helper;
using ProgramRelayFBD.Properties;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.InfrastructureLayer.Details.ContainersVer2;
using Jalmenex.General;
using Jalmenex.MxProtocolCommon.Connections;
using Jalmenex.MxProtocolCommon.Cryptography;
using Jalmenex.MxProtocolCommon.DataConverters;

namespace ProgramRelayFBD.ApplicationLayer.DeviceDiscovery
{
    /// <summary>
    /// Представляет сервис для обнаружения конкретного устройства
    /// </summary>
    abstract class DiscoverModbusDeviceService: IDiscoveringDeviceService
    {
        /// <summary>
        /// Derived classes implement the public entry points; the protected overloads below take
        /// the address and Modbus master as arguments.
        /// </summary>
        public abstract bool DiscoverDevice(Device device);
        public abstract Task<bool> DiscoverDeviceAsync(Device device, CancellationToken cancellationToken);

        /// <summary>
        /// Выполняет обнаружение конкретного устройства
        /// </summary>
        /// <param name="device">Устройство</param>
        /// <param name="deviceAddress">Adr устройства</param>
        /// <param name="modbusMaster">Modbus-интерфейс устройства</param>
        /// <returns>Истинно, если устройства существует, иначе ложно</returns>
        protected bool DiscoverDevice(Device device, byte deviceAddress, Modbus.Device.ModbusMaster modbusMaster)
        {
            ModbusConnection connection = new ModbusConnection(deviceAddress, new MxDesCrypter());
            var converter = new StringConverter(16);
            try
            {
                // Blocking on Result wraps any read failure in an AggregateException, which the
                // catch below unwraps with GetBaseException.
                device.Dev.Value = connection.ReadParameter<string>(modbusMaster, 0xf000, 16, converter, default).Result;
                device.Ver.Value = connection.ReadParameter<string>(modbusMaster, 0xf010, 16, converter, default).Result;
                // Reads run in order with no rollback, so if a later read fails, values from
                // earlier reads stay on the device.
                device.SerialNumber = connection.ReadParameter<string>(modbusMaster, 0xf084, 16, converter, default).Result;
                return true;
            }
            catch (Exception e)
            {
                // Every failure, whatever its type, ends here: the innermost message goes to
                // Dev.Error and the probe reports false.
                device.Dev.Error = e.GetBaseException().Message;
                return false;
            }
        }

        /// <summary>
        /// Выполняет обнаружение конкретного устройства
        /// </summary>
        /// <param name="device">Устройство</param>
        /// <param name="deviceAddress">Adr устройства</param>
        /// <param name="modbusMaster">Modbus-интерфейс устройства</param>
        /// <param name="cancellationToken">Токен с кэнселаккией</param>
        /// <returns>Истинно, если устройства существует, иначе ложно</returns>
        protected virtual async Task<bool> DiscoverDeviceAsync(Device device, byte deviceAddress, Modbus.Device.ModbusMaster modbusMaster, CancellationToken cancellationToken)
        {
            ModbusConnection connection = new ModbusConnection(deviceAddress, new MxDesCrypter());
            var converter = new StringConverter(16);
            try
            {

                // ThrowIfCancellationRequested throws OperationCanceledException, not
                // AggregateException, so cancellation at these checks escapes the catch and
                // reaches the caller.
                cancellationToken.ThrowIfCancellationRequested();
                // The catch handles only AggregateException, so each awaited read goes through
                // WithAggregatedExceptions.
                device.Dev.Value = await connection.ReadParameter<string>(modbusMaster, 0xf000, 16, converter, cancellationToken).WithAggregatedExceptions();
                cancellationToken.ThrowIfCancellationRequested();
                device.Ver.Value = await connection.ReadParameter<string>(modbusMaster, 0xf010, 16, converter, cancellationToken).WithAggregatedExceptions();
                device.SerialNumber = await connection.ReadParameter<string>(modbusMaster, 0xf084, 16, converter, cancellationToken).WithAggregatedExceptions();
                return true;
            }
            catch (AggregateException ae)
            {
                // Cancellation that surfaces during a read returns false and leaves Dev.Error
                // unchanged.
                if (cancellationToken.IsCancellationRequested)
                {
                    return false;
                }
                Exception e = ae.Flatten().GetBaseInnerException();
                // A SlaveException shows the generic connection-error resource; any other
                // exception shows its own message.
                device.Dev.Error = (e is SlaveException) ? Resources.DeviceConnectionError : e.Message;
                // This tests the direct inner exception, not the flattened base used for the
                // message. These errors still record Dev.Error first, then propagate.
                if (ae.InnerException is InvalidOperationException || ae.InnerException is IOException)
                {
                    throw;
                }
                return false;
            }
        }
        /// <summary>
        /// Выполняет определение способа переключения к устройству 
        /// </summary>
        /// <param name="device">устройство, к котором происходит переключение</param>
        /// <param name="deviceDescription">Описатель устройств</param>
        /// <returns><see cref="BaseSwitchToEachDeviceService"/>, который конкретизирует способ переключения к устройству</returns>
        /// <exception cref="NotSupportedException">Не поддерживаемый тип устройства</exception>
        public BaseSwitchToEachDeviceService DetectSwitchingDeviceService(Device device, DeviceDescription deviceDescription)
        {
            // A count of 0 gives a single-device service and 2 a container proxy using the code
            // page. Any other count, such as 1, throws NotSupportedException with message "1".
            return deviceDescription.ExtensionSlotCount switch
            {
                0 => new SwitchToSingleDeviceService(device),
                2 => new SwitchToContainerProxyDevice(device, deviceDescription.CodePage),
                _ => throw new NotSupportedException(deviceDescription.ExtensionSlotCount.ToString()),
            };
        }
    }
}
