/*
 * Internal selection of device firmware data for a connected device description, given version
 * schemas and the main device; the member itself is also internal.
 */
using System.Collections.Generic;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects;
using ProgramRelayFBD.ApplicationLayer.BoundaryDataObjects;

namespace ProgramRelayFBD.ApplicationLayer
{
    internal interface ISelectDeviceFirmwareService
    {
        internal DeviceDescriptionData SelectBy(DeviceDescription connectedDeviceDescription, IEnumerable<VersionSchema> mapVersions, Device mainDevice);
    }
}
