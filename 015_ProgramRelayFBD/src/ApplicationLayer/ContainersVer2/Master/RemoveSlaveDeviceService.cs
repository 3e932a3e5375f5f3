/*
 * Removes a remote slave device together with its variables, catalog sections and the references
 * that tie it to other variables. The device's remote variable models are collected first, then
 * the removed-variable event handler is registered for the rest of the call. The steps run in
 * order: detach the device from its status and poll variables, remove the variables from the
 * variable manager, delete their models from the repository, drop the device's root catalog
 * sections, and finally delete the device record. If the variable manager refuses the removal by
 * throwing, the steps after it do not run.
 */
using System.Linq;
using DomainTemplates;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References.Master;
using ProgramRelayFBD.DomainLayer.VariableDescriptors.VariableReferences.Specifications;
using IVariableDescriptor = Jalmenex.ProgrammableRelay.IVariableDescriptor;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;

internal sealed class RemoveSlaveDeviceService : IRemoveSlaveDeviceService
{
    private readonly IVariableManager _variableManager;
    private readonly IRemoteSlaveDeviceRepository _deviceModelRepository;
    private readonly ISynchronizeWithVariableManagerService _synchronizeWithVariableManager;
    private readonly IRemoteVariableModelRepository _variableModelRepository;
    private readonly IDomainEventHandler<RemoteVariableModelRemovedEvent> _remoteVariableRemovedEventHandler;

    public RemoveSlaveDeviceService(IVariableManager variableManager,
                                    IRemoteSlaveDeviceRepository deviceModelRepository,
                                    ISynchronizeWithVariableManagerService synchronizeWithVariableManager,
                                    IRemoteVariableModelRepository variableModelRepository,
                                    IDomainEventHandler<RemoteVariableModelRemovedEvent> remoteVariableRemovedEventHandler)
    {
        _variableManager = variableManager;
        _deviceModelRepository = deviceModelRepository;
        _synchronizeWithVariableManager = synchronizeWithVariableManager;
        _variableModelRepository = variableModelRepository;
        _remoteVariableRemovedEventHandler = remoteVariableRemovedEventHandler;
    }

    public void RemoveByUniqueId(Guid deviceUniqueId)
    {
        var deviceModel = _deviceModelRepository.GetByUniqueId(deviceUniqueId)!;
        // Materialized into a list so the loop below walks a fixed set while the repositories are
        // being changed.
        var variables = deviceModel.GetDeviceVariables()
                                   .OfType<RemoteVariableModel>()
                                   .ToList();

        // The registration is disposed when the method exits, including by exception, so the
        // handler only sees events raised during this removal.
        using var registration = DomainEvents.RegisterHandler<RemoteVariableModelRemovedEvent>(_remoteVariableRemovedEventHandler.Handle);

        RemoveVariableReferences(deviceModel);

        // Every variable is checked for references before any is removed; one referenced variable
        // throws and none are removed.
        _synchronizeWithVariableManager.RemoveVariables(variables);
        foreach (var variable in variables)
        {
            _variableModelRepository.RemoveByUniqueId(variable.UniqueId, deviceUniqueId);
        }
        // Only root sections of this device are selected, those whose Parent is null.
        _variableManager.Catalog.GetSections(s => s.DeviceId == deviceUniqueId && s.Parent == null)
                            .RemoveAllFromCatalog(_variableManager.Catalog);

        _deviceModelRepository.RemoveByDeviceUId(deviceUniqueId);
    }

    /// <summary>
    /// The status and poll variables each hold an external reference to this device; the
    /// null-conditional calls skip a descriptor the manager does not return.
    /// </summary>
    private void RemoveVariableReferences(RemoteSlaveDeviceModel slaveDeviceModel)
    {
        IVariableDescriptor? statusVar = _variableManager.GetVariableDescriptor(slaveDeviceModel.StatusVariableUId);
        _ = statusVar?.RemoveExternalReference(new SlaveDeviceTarget(slaveDeviceModel));

        IVariableDescriptor? pollVar = _variableManager.GetVariableDescriptor(slaveDeviceModel.PollVariableUId);
        _ = pollVar?.RemoveExternalReference(new SlaveDeviceTarget(slaveDeviceModel));
    }
}
