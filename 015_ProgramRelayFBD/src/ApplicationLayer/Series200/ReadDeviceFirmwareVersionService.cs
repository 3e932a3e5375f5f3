/*
 * Reads a device's VER parameter on a thread-pool task and parses it into a FirmwareVersion. A
 * failed read or a malformed value becomes a ValidationException that names the parameter and the
 * device and gives the cause.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using ProgramRelayFBD.DomainLayer.FirmwareAggregate;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.Series200
{
    /// <summary>
    /// Reads the firmware version of a device of the first container versions from its VER
    /// parameter.
    /// </summary>
    public sealed class ReadDeviceFirmwareVersionService : IReadDeviceFirmwareVersionService
    {
        /// <summary>
        /// A null device throws before a task starts; deviceName is used only in messages.
        /// </summary>
        public Task<FirmwareVersion> ReadByDevice(IDevice device, string deviceName)
        {
            if (device == null)
                throw new ArgumentNullException(nameof(device));

            return Task.Run(() =>
            {
                // A failed read leaves its reason in Ver.Error.
                if (!device.OpenAndRead(device.Ver) || !string.IsNullOrEmpty(device.Ver.Error))
                    throw new ValidationException(string.Format(Resources.DeviceParameterCanNotBeReaded, device.Ver.Name, deviceName, device.Ver.Error));
                // Only ArgumentNullException and FormatException from parsing are turned into
                // ValidationException carrying the raw value; other exceptions fault the task
                // unchanged.
                try
                {
                    return FirmwareVersion.FromString(device.Ver.Value, false);
                }
                catch (Exception ex) when (ex is ArgumentNullException or FormatException)
                {
                    throw new ValidationException(string.Format(Resources.WrongDeviceFirmwareVersionFormat, device.Ver.Name, deviceName, device.Ver.Value));
                }
            });
        }
    }
}
