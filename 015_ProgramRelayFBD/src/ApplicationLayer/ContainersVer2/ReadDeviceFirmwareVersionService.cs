/*
 * Reads a device's firmware version string over Modbus and parses it. A fixed block of 16
 * registers is read through the device's own Modbus master and connection, and the string is
 * stored in the device's Ver parameter. Read errors and unparsable text become ValidationException
 * naming the parameter and device.
 */
using ProgramRelayFBD.DomainLayer.FirmwareAggregate;
using System;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    public class ReadDeviceFirmwareVersionService : IReadDeviceFirmwareVersionService
    {
        public async Task<FirmwareVersion> ReadByDevice(IDevice device, string deviceName)
        {
            const int FIRMWARE_REGISTERS_ADDRESS = 61456;
            const int FIRMWARE_REGISTERS_COUNT = 16;
            // Only the concrete Device type is supported, and other IDevice implementations throw.
            _ = device as Device ?? throw new InvalidOperationException();
            Jalmenex.MxProtocolCommon.DataConverters.StringConverter converter = new(FIRMWARE_REGISTERS_COUNT);
            Modbus.Device.IModbusMaster modbusMaster = ((Device)device).InitilializeModbusMaster();
            // Ver.Value is assigned before the error check, so the read value stays on the device
            // even when the check below throws.
            device.Ver.Value = await TaskExtensions.WithAggregatedExceptions(((Device)device).CreateModbusConnection()
                .ReadParameter(modbusMaster, FIRMWARE_REGISTERS_ADDRESS, FIRMWARE_REGISTERS_COUNT, converter));
            if (!string.IsNullOrEmpty(device.Ver.Error))
                throw new ValidationException(String.Format(Properties.Resources.DeviceParameterCanNotBeReaded, device.Ver.Name, deviceName, device.Ver.Error));
            try
            {
                return FirmwareVersion.FromString(device.Ver.Value!, false);
            }
            catch (Exception ex) when (ex is ArgumentNullException or FormatException)
            {
                throw new ValidationException(String.Format(Properties.Resources.WrongDeviceFirmwareVersionFormat, device.Ver.Name, deviceName, device.Ver.Value));
            }
        }
    }
}
