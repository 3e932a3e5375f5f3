/*
 * Writes firmware either to a connected device or, with no device arguments, to a dead device;
 * both return Task<bool>. Alongside these sit a prompt, an asynchronous should-not-write check and
 * a device firmware check, each keyed by device name.
 */
using System.Threading.Tasks;
using ProgramRelayFBD.DomainLayer.FirmwareAggregate;
using Jalmenex.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.Behaviors;

namespace ProgramRelayFBD.ApplicationLayer.Interfaces;

public interface IWriteFirmwareService
{
    Task<bool> WriteFirmware(Firmware firmware, IMessageStreamOut messageStreamOut, IShowProgrammingViewService showProgrammingViewService, string text, IDevice device, string deviceName);
    Task<bool> WriteFirmwareToDeadDevice(Firmware firmware, IMessageStreamOut messageStreamOut, IShowProgrammingViewService showProgrammingViewService, string text);
    /// <summary>
    /// version defaults to null, so the prompt can be requested with the device name alone.
    /// </summary>
    bool ShowPromptMessage(string deviceName, string version = null);
    Task<bool> ShouldNotWriteFirmware(FirmwareVersion firmwareVersion, IDevice device, string deviceName);
    Task CheckDeviceFirmware(IDevice device, string deviceName, FirmwareVersion firmwareVersion);
}
