/*
 * Per-field updates of a remote variable identified by variable and device Guids. Address-related
 * updates always pass the full variable type, register, register count, bit and Modbus function,
 * so an implementation sees the complete address each time. Name, comment, period and the
 * by-changing flag are updated alone.
 */
using System;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;

public interface IUpdateRemoteVariableService
{
    /// <summary>
    /// Parameter order shifts across these five methods: variable type comes first, then the field
    /// being changed. Register and bit are both uint, so swapping them does not fail to compile.
    /// </summary>
    void UpdateRegister(VariableType variableType, uint register, int registerCount, uint bit, RemoteVariableData.ModbusFunction function, Guid variableUniqueId, Guid deviceUniqueId);
    void UpdateType(VariableType variableType, uint register, int registerCount, uint bit, RemoteVariableData.ModbusFunction function, Guid variableUniqueId, Guid deviceUniqueId);
    void UpdateFunction(VariableType variableType, RemoteVariableData.ModbusFunction function, uint register, int registerCount, uint bit, Guid variableUniqueId, Guid deviceUniqueId);
    void UpdateBit(VariableType variableType, uint bit, uint register, int registerCount, RemoteVariableData.ModbusFunction function, Guid variableUniqueId, Guid deviceUniqueId);
    void UpdateName(string name, Guid variableUniqueId, Guid deviceUniqueId);
    void UpdateComment(string comment, Guid variableUniqueId, Guid deviceUniqueId);
    void UpdatePeriod(int period, Guid variableUniqueId, Guid deviceUniqueId);
    void UpdateByChanging(bool byChanging, Guid variableUniqueId, Guid deviceUniqueId);
    void UpdateRegisterCount(VariableType variableType, int registerCount, uint register, uint bit, RemoteVariableData.ModbusFunction function, Guid variableUniqueId, Guid deviceUniqueId);
    /// <summary>
    /// Four Guids in a row; named arguments keep the old and new values out of the wrong slots.
    /// </summary>
    void UpdateVariableAsCommand(Guid oldValue, Guid newValue, Guid variableUniqueId, Guid deviceUniqueId);
} 
