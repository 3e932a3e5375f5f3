/*
 * Turns adapter-side notifications about remote variables, registers, bits and Modbus functions
 * into event objects and publishes them through the event aggregator supplied at construction.
 * Each Notify method builds exactly one event and hands it to Publish. No state is kept besides
 * the aggregator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommandProcessor;
using ProgramRelayFbd.Messages;
using ProgramRelayFbd.Messages.Events;
using ProgramRelayFbd.Messages.Events.Master;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Master;

internal sealed class AdapterToMasterContext : IAdapterToMasterContext
{
    private readonly IEventAggregator _eventAggregator;

    public AdapterToMasterContext(IEventAggregator eventAggregator)
    {
        _eventAggregator = eventAggregator;
    }

    public void NotifyOnRemoteVariableIntersection(IEnumerable<RemoteVariableData> remoteVariables, Guid deviceUniqueId)
    {
        // The input is translated item by item and materialized with ToArray before publishing, so
        // the event holds a fixed array and the caller's sequence is enumerated once, here. An
        // empty sequence still publishes an event, with an empty array.
        _eventAggregator.Publish(new RemoteVariablesIntersectedEvent(remoteVariables.Select(VariableTranslator.ToLogicMessage).ToArray(), deviceUniqueId));
    }

    public void NotifyOnVariableRegisterChanged(uint newValue, int registerCount, Guid variableUniqueId, Guid deviceUniqueId)
    {
        _eventAggregator.Publish(
            new RemoteVariableRegisterChangedEvent(newValue, registerCount, variableUniqueId, deviceUniqueId));
    }

    public void NotifyOnVariableBitChanged(uint bit, Guid variableUniqueId, Guid deviceUniqueId)
    {
        _eventAggregator.Publish(new RemoteVariableBitChangedEvent(bit, variableUniqueId, deviceUniqueId));
    }

    public void NotifyOnModbusFunctionChanged(RemoteVariableData.ModbusFunction function, Guid variableUniqueId, Guid deviceUniqueId)
    {
        _eventAggregator.Publish(new ModbusFunctionChangedEvent(VariableTranslator.ToLogicMessage(function), variableUniqueId, deviceUniqueId));
    }
}
