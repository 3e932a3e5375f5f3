/*
 * Reacts to a change of an interface's slot number by refreshing the variable panel node for that
 * interface. Handle looks up the Modbus protocol interface whose UniqueId equals the event's
 * interface model id in the project settings repository. It then hands that model to the panel
 * update service, which recomputes the node text from it.
 */
using DomainTemplates;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Interfaces;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Events;


using System;
using System.Linq;

namespace ProgramRelayFBD.ApplicationLayer.TargetPlatformTransition;

/// <summary>
/// Класс для обработки изменения номера слота интерфейса.
/// </summary>
internal sealed class InterfaceSlotNumberChangedEventHandler : DomainTemplates.IDomainEventHandler<InterfaceSlotNumberChangedEvent>
{
    private readonly IProjectSettingsModelRepository _projectSettingsModelRepository;
    private readonly IUpdateVariablePanelNodeService _updateVariablePanelNodeService;

    public InterfaceSlotNumberChangedEventHandler(
        IProjectSettingsModelRepository projectSettingsModelRepository,
        IUpdateVariablePanelNodeService updateVariablePanelNodeService)
    {
        _projectSettingsModelRepository = projectSettingsModelRepository;
        _updateVariablePanelNodeService = updateVariablePanelNodeService;
    }

    public void Handle(InterfaceSlotNumberChangedEvent @event)
    {
        // Only the first interface with a matching id is used; if none matches,
        // InvalidOperationException is thrown and the panel is left unchanged.
        IModbusProtocolInterfaceInfo modbusProtocol = _projectSettingsModelRepository.GetModbusProtocolInterfaces()
            .FirstOrDefault(item => item.UniqueId == @event.InterfaceModelId) ??
            throw new InvalidOperationException();

        _updateVariablePanelNodeService.UpdateNodeTextByModel(modbusProtocol as IModelInfo);
    }
}
