/*
 * Shows a form for picking firmware for the main device and its modules from lists of device and
 * module descriptions, and returns the chosen device description data.
 */
using System.Collections.Generic;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.BoundaryDataObjects;

namespace ProgramRelayFBD.ApplicationLayer
{
    public interface IShowSelectFirmwareForm
    {
        DeviceDescriptionData Show(Device mainDevice,
                                   DeviceDescription connectedDescription,
                                   IEnumerable<DeviceDescriptionFirmwareVersion> deviceDescriptions,
                                   IEnumerable<DeviceDescriptionFirmwareVersion> moduleDescriptions);
    }
}
