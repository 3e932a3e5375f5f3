/*
 * Execute passes the device instance id and container name straight to the repository, and that
 * pair selects which rollback copy is removed.
 */
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using System;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Commands;

/// <summary>
/// Команда удаления резервной модели контейнера из репозитория
/// </summary>
public sealed class RemoveRollingBackContainerModelCommand : IWhenNoContainerChangesCommand
{
    private readonly IContainerChangeModelRepository _containerChangeModelsRepository;

    public RemoveRollingBackContainerModelCommand(IContainerChangeModelRepository containerChangeModelRepository)
    {
        _containerChangeModelsRepository = containerChangeModelRepository;
    }

    public void Execute(Guid deviceInstanceUId, string containerName)
    {
        // Unlike the add command, no model object is built; the repository is asked to remove by
        // key.
        _containerChangeModelsRepository.RemoveRollingBackContainerModel(deviceInstanceUId, containerName);
    }
}
