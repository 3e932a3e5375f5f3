/*
 * Updates one VariableReferenceFromContainer from a sequence of container store models and returns
 * nothing.
 */
using System.Collections.Generic;
using Jalmenex.DeviceContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

public interface IUpdateReferenceFromContainerService
{
    void UpdateFromStoreModels(VariableReferenceFromContainer reference, IEnumerable<IContainerModel> storeModels);
}
