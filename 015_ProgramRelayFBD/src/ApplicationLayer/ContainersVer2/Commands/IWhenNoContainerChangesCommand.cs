/*
 * A single synchronous command keyed by a device instance Guid and a container name.
 */
using System;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Commands;

public interface IWhenNoContainerChangesCommand
{
    void Execute(Guid deviceInstanceUId, string containerName);
}
