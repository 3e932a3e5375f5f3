using System;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.DeviceSettings;

/// <summary>
/// Brings the project in line with a new value of a container parameter of a device instance,
/// or says why the value cannot be taken.
/// </summary>
public interface IContainerParameterUpdater
{
    ValidationResult Update(object value, int parameterId, Guid deviceInstanceUId);
}
