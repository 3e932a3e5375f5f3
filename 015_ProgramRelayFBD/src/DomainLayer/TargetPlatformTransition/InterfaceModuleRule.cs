/*
 * Decides which Modbus interface modules, and the devices attached to them, are kept when a
 * project moves to a Series200System target, and which slot each kept module takes. Handle first
 * awaits an optional chained processor. It then maps each interface to its current slot and drops
 * interface types the target does not offer. Next it swaps modules into fixed slots and moves or
 * drops modules whose slot does not exist on the target. Project edits are wrapped in callbacks
 * recorded as TargetPlatformChangeCommitCreatedEvent. Those callbacks use the project, the device
 * lists and the slot map built here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Nevron.Diagram;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Interfaces;
using Jalmenex.ProgrammableRelay.Series200;
using ProgramRelayFBD.DomainLayer.Commands;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.Interfaces;
using DomainTemplates;
using ProgramRelayFBD.Helper;
using IEventDispatcher = DomainTemplates.IEventDispatcher;

namespace ProgramRelayFBD.DomainLayer.TargetPlatformTransition;

public class InterfaceModuleRule : IExecuteChangeTargetPlatformRuleProcessor
{
    /// <summary>
    /// Snapshot of the interfaces; the same objects become the keys of the slot map in Handle, so
    /// removal and Contains match these instances.
    /// </summary>
    private readonly IReadOnlyList<IModbusProtocolInterfaceInfo> _interfaceInfos;
    private readonly IReadOnlyList<IModbusDevice> _deviceInfos;
    private readonly DrawingDocument _project;
    private readonly ISelectReferencesFromRemoteDevicesService _selectReferencesFromRemoteDevicesService;
    private readonly ISelectNetworkVariablesService _selectNetworkVariablesService;
    /// <summary>
    /// Optional rule that is awaited before this one, so its events are recorded first.
    /// </summary>
    private readonly IExecuteChangeTargetPlatformRuleProcessor _processor;

    public InterfaceModuleRule(
        IEnumerable<IModbusProtocolInterfaceInfo> interfaceInfos,
        IEnumerable<IModbusDevice> deviceInfos,
        DrawingDocument project,
        ISelectReferencesFromRemoteDevicesService selectReferencesFromRemoteDevicesService,
        ISelectNetworkVariablesService selectNetworkVariablesService,
        IExecuteChangeTargetPlatformRuleProcessor? processor = null)
    {
        // ToList fixes both sequences once; a null sequence throws ArgumentNullException here.
        _interfaceInfos = interfaceInfos.ToList();
        _deviceInfos = deviceInfos.ToList();
        _project = project ?? throw new ArgumentNullException(nameof(project));
        _selectReferencesFromRemoteDevicesService = selectReferencesFromRemoteDevicesService ??
                                                    throw new ArgumentNullException(
                                                        nameof(selectReferencesFromRemoteDevicesService));
        _selectNetworkVariablesService = selectNetworkVariablesService ??
                                         throw new ArgumentNullException(nameof(selectNetworkVariablesService));
        _processor = processor;
    }

    public async Task Handle(ChangeTargetPlatformRuleCommand command)
    {
        if (_processor != null)
        {
            await _processor.Handle(command);
        }

        // Only Series200System device families are handled; any other family throws.
        var device = command.DeviceDescription.DeviceFamily as Series200System ??
                     throw new InvalidOperationException();
        var supportedTargetDeviceInterfaces = device.DeviceInterfaces;
        // Planned slot per interface, starting from its current slot; the same key twice would
        // make ToDictionary throw.
        var interfacesToMigrate =
            _interfaceInfos.ToDictionary(
                item => item,
                item => item.SlotNumber);

        // A target with no slots keeps no module: every device loses its references and network
        // variables. Commits then remove network read/write elements and the module types from
        // settings, and slot planning is skipped.
        if (command.DeviceDescription.SlotCount == 0)
        {
            RemoveVariableReferencesFromRemoteDevices(_deviceInfos);
            RemoveNetworkVariablesByDevices(_deviceInfos, command.EventDispatcher);
            command.EventDispatcher.RecordEvent(
                new TargetPlatformChangeCommitCreatedEvent(RemoveNetworkSchemeElements));
            command.EventDispatcher.RecordEvent(
                new TargetPlatformChangeCommitCreatedEvent(RemoveInterfaceModuleFromSettings));
            return;
        }

        // ToArray is needed because entries are removed from the dictionary while the matches are
        // iterated.
        foreach (var interfaceInfo in interfacesToMigrate.Keys
                     .Where(item => supportedTargetDeviceInterfaces.All(
                         supportedInterface => supportedInterface.InterfaceType != item.InterfaceType)).ToArray())
        {
            interfacesToMigrate.Remove(interfaceInfo);
        }

        // Example: interface A sits in slot 2, the target fixes A's type to slot 0, and B sits in
        // slot 0; B is planned for 2 and A for 0. Only the first interface of each type is moved,
        // and B is found by its current SlotNumber, not by a slot planned earlier in this loop.
        foreach (var interfaceDescription in supportedTargetDeviceInterfaces.Where(item => item.HasFixedSlotNumber))
        {
            var interfaceInfo = interfacesToMigrate.Keys.FirstOrDefault(
                item => item.InterfaceType == interfaceDescription.InterfaceType);

            if (interfaceInfo is not null && interfaceInfo.SlotNumber != interfaceDescription.FixedSlotNumber)
            {
                var other = interfacesToMigrate.Keys.FirstOrDefault(
                    item => item.SlotNumber == interfaceDescription.FixedSlotNumber);

                if (other is not null)
                {
                    interfacesToMigrate[other] = interfaceInfo.SlotNumber;
                }

                interfacesToMigrate[interfaceInfo] = interfaceDescription.FixedSlotNumber;
            }
        }

        // Each interface planned beyond the last slot index takes the lowest slot no planned value
        // uses. Example: SlotCount 2 and planned values {0, 3}; the interface at 3 moves to 1.
        foreach (var interfaceInfo in interfacesToMigrate.Where(item => item.Value >= command.DeviceDescription.SlotCount)
                     .Select(item => item.Key)
                     .ToArray())
        {
            var slot = Enumerable
                .Range(0, command.DeviceDescription.SlotCount)
                .Where(slot => interfacesToMigrate.Values.All(item => item != slot)).DefaultIfEmpty(-1).First();

            if (slot < 0)
            {
                interfacesToMigrate.Remove(interfaceInfo);
            }
            else
            {
                interfacesToMigrate[interfaceInfo] = slot;
            }
        }

        // Interfaces that did not survive planning; their devices and settings entries are
        // removed.
        var interfaceInfosToRemove = _interfaceInfos.Where(item => !interfacesToMigrate.Keys.Contains(item)).ToArray();
        var devicesToRemove =
            SelectDevicesToRemoveFromInterfacesToRemove(interfaceInfosToRemove).ToList();

        RemoveVariableReferencesFromRemoteDevices(devicesToRemove);
        RemoveNetworkVariablesByDevices(devicesToRemove, command.EventDispatcher);

        command.EventDispatcher.RecordEvent(
            new ModelsToRemoveFromProjectSettingsDiscoveredEvent(interfaceInfosToRemove.Select(
                item => item as IModelInfo)));

        // Only changed slots produce a commit. Each iteration's deconstructed variables are
        // captured separately, so each callback writes its own slot, and SlotNumber stays
        // unchanged until the commit runs.
        foreach (var (interfaceInfo, slotNumber) in interfacesToMigrate)
        {
            if (interfaceInfo.SlotNumber != slotNumber)
            {
                command.EventDispatcher.RecordEvent(
                    new TargetPlatformChangeCommitCreatedEvent(() => { interfaceInfo.SlotNumber = slotNumber; }));
                command.EventDispatcher.RecordEvent(
                    new InterfaceSlotNumberChangedEvent(interfaceInfo.UniqueId));
            }
        }

        // If no module survived, an event is recorded that other modules need to be loaded.
        if (interfacesToMigrate.Count == 0)
        {
            command.EventDispatcher.RecordEvent(
                new InterfaceModulesToLoadFoundEvent());
        }
    }

    /// <summary>
    /// Gathers every device whose interface model is one of the removed interfaces.
    /// </summary>
    private IEnumerable<IModbusDevice> SelectDevicesToRemoveFromInterfacesToRemove(
        IEnumerable<IModbusProtocolInterfaceInfo> interfacesToRemove)
    {
        List<IModbusDevice> result = new();

        foreach (var interfaceToRemove in interfacesToRemove)
        {
            result.AddRange(_deviceInfos.Where(deviceInfo => deviceInfo.GetInterfaceModel() == interfaceToRemove));
        }

        return result;
    }

    private void RemoveVariableReferencesFromRemoteDevices(IEnumerable<IModbusDevice> devices)
    {
        // ToList fixes the references so the deferred event sees the same set that was tested.
        var referencesToRemove = _selectReferencesFromRemoteDevicesService.SelectReferencesFrom(devices).ToList();
        if (referencesToRemove.Any())
        {
            DomainEvents.RaiseWithDeferredCreation(() => new VariableReferencesToRemoveFoundEvent(referencesToRemove));
        }
    }

    /// <summary>
    /// Raises a description of what will be lost, then records a commit that deletes the selected
    /// network variables and their diagram elements.
    /// </summary>
    private void RemoveNetworkVariablesByDevices(IReadOnlyList<IModbusDevice> devices, IEventDispatcher eventDispatcher)
    {
        var networkVariablesToRemove =
            _selectNetworkVariablesService.SelectByDevices(devices)
                .ToArray();
        if (!networkVariablesToRemove.Any())
        {
            return;
        }

        // The description is built now, from the device list passed in.
        var removingItemsDescription = SelectRemovingItemsDescription();
        DomainEvents
            .RaiseWithDeferredCreation(() => new ComponentToRemoveOnTargetPlatformChangingEvent(
                removingItemsDescription));
        eventDispatcher.RecordEvent(
            new TargetPlatformChangeCommitCreatedEvent(RemoveNetworkVariables));
        return;

        string SelectRemovingItemsDescription()
        {
            // Each distinct interface model is shown in bold inside guillemets, and the list is
            // comma-joined into the resource format string.
            var interfacesInfo = devices.Select(item => item.GetInterfaceModel())
                .Distinct()
                .Select(item => $"<b>«{item}»</b>");
            var interfaces = string.Join(", ", interfacesInfo);
            return string.Format(Properties.Resources.InterfacesAndNetworkVariables, interfaces);
        }

        void RemoveNetworkVariables()
        {
            // Only BaseVariableInfo entries are processed; other kinds are skipped.
            var networkVariables = networkVariablesToRemove.OfType<BaseVariableInfo>().ToArray();
            foreach (var networkVariable in networkVariables)
            {
                // Diagram elements are removed before the references are cleared, because
                // RemoveAssociatedElements finds them through GetReferences.
                RemoveAssociatedElements(networkVariable);

                // ToArray is needed because removing a reference changes the collection being
                // iterated.
                foreach (var reference in networkVariable.GetReferences().ToArray())
                {
                    networkVariable.RemoveVariableReference(reference);
                    reference.ClearReference();
                }
            }

            // Descriptors are removed only after every reference has been detached from them.
            _project.RemoveVariableDescriptors(networkVariables);

            void RemoveAssociatedElements(BaseVariableInfo variable)
            {
                // Only references placed in the document have diagram elements. Each element's
                // connectors are removed from the active layer before the element itself.
                foreach (var reference in variable.GetReferences().OfType<VariableReferenceFromDocument>())
                {
                    foreach (NRoutableConnector connector in reference.Element.GetConnectors())
                    {
                        _project.ActiveLayer.RemoveChild(connector);
                    }

                    _project.ActiveLayer.RemoveChild(reference.Element);
                }
            }
        }
    }

    private void RemoveInterfaceModuleFromSettings()
    {
        // One deferred event is raised per distinct runtime type among the interfaces, so each
        // module type is removed from settings once.
        _interfaceInfos.Select(item => item.GetType()).Distinct().ForEach(item =>
            DomainEvents.RaiseWithDeferredCreation(
                () => new ModelTypeToRemoveFromProjectSettingsDiscoveredEvent(item)));
    }

    private void RemoveNetworkSchemeElements()
    {
        // Network writing elements are removed first, then network reading elements, each with
        // their connectors.
        RemoveElementsByType<ElementNetWriting>();
        RemoveElementsByType<ElementNetReading>();
    }

    private void RemoveElementsByType<T>()
        where T : Element
    {
        // For each node of type T, its routable connectors are removed first, then the node
        // itself.
        foreach (var element in _project.ActiveLayer.Nodes.OfType<T>())
        {
            foreach (NRoutableConnector connector in element.GetConnectors())
            {
                _project.ActiveLayer.RemoveChild(connector);
            }

            _project.ActiveLayer.RemoveChild(element);
        }
    }
}
