/*
 * Records a rollback copy for one container: Execute wraps the device instance id and container
 * name in a new RollingBackContainerModel and passes it to the repository given to the
 * constructor.
 */
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.DeviceSettings;
using System;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Commands;

/// <summary>
/// Команда добавления резервной модели контейнера в репозиторий
/// </summary>
public sealed class AddRollingBackContainerModelCommand : IWhenNoContainerChangesCommand
{
    private readonly IContainerChangeModelRepository _containerChangeModelsRepository;

    public AddRollingBackContainerModelCommand(IContainerChangeModelRepository containerChangeModelRepository)
    {
        _containerChangeModelsRepository = containerChangeModelRepository;
    }

    public void Execute(Guid deviceInstanceUId, string containerName)
    {
        // Each call builds a fresh model, so repeated calls with the same pair give the repository
        // separate instances.
        _containerChangeModelsRepository.StoreRollingBackContainerModel(new RollingBackContainerModel(deviceInstanceUId, containerName));
    }
}
