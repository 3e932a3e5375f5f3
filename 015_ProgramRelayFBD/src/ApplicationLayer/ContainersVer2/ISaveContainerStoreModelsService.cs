/*
 * Saves container models together with the device instance Guid they are passed with.
 */
using System;
using System.Collections.Generic;
using Jalmenex.DeviceContainersVer2;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

public interface ISaveContainerStoreModelsService
{
    void SaveByDeviceInstance(Guid deviceInstanceUId, IEnumerable<IContainerModel> containerModels);
}
