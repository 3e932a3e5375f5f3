/*
 * Maps slave device data field by field in both directions between the message records and the
 * master application records. Enums are converted by their numeric value through casts, so each
 * pair of enums must keep the same numbers. A number with no matching member is still cast without
 * error. The address is uint on the application side and int in messages, and missing metadata
 * stays null in both directions.
 */
using AppMaster = ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;
using DomainMaster = ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using Messages = ProgramRelayFbd.Messages;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Master;

/// <summary>
/// Переводит данные подчиненного прибора между сообщениями модуля мастера и службами мастера.
/// </summary>
internal static class RemoteSlaveDeviceTranslator
{
    public static AppMaster.SlaveDeviceData FromLogicContext(Messages.SlaveDeviceData data)
    {
        // In an unchecked context, a negative message address wraps around, so -1 becomes
        // 4294967295.
        return new AppMaster.SlaveDeviceData(data.UniqueId, data.Name, (DomainMaster.InterfaceType)data.InterfaceType,
            (DomainMaster.ModbusProtocol)data.Protocol, (uint)data.Address, data.InterfaceName, data.AttemptCount,
            data.ResponseTimeout, data.IpAddress, data.Port, data.Comment, data.StatusVariableUId, data.PollVariableUId,
            data.IsElderRegisterForward, data.IsElderByteForward, data.UseGroupRequests, data.RegistersPerRequestCount,
            data.Variables, data.MetaData == null ? null : new AppMaster.SlaveDeviceMetaData(data.MetaData.DeviceTemplateId, data.MetaData.CreationDateTime),
            data.VariableNamesPrefix, data.VariableNamesPostfix);
    }

    public static Messages.SlaveDeviceData ToMessageData(AppMaster.SlaveDeviceData data)
    {
        // In an unchecked context, an address above int.MaxValue turns negative, so 3000000000
        // becomes -1294967296.
        return new Messages.SlaveDeviceData(data.UniqueId, data.Name, (Messages.InterfaceType)data.InterfaceType,
            (Messages.ModbusProtocol)data.Protocol, (int)data.Address, data.InterfaceName, data.AttemptCount,
            data.ResponseTimeout, data.IpAddress, data.Port, data.Comment, data.StatusVariableUId, data.PollVariableUId,
            data.IsElderRegisterForward, data.IsElderByteForward, data.UseGroupRequests, data.RegistersPerRequestCount,
            data.Variables, data.MetaData == null ? null : new Messages.SlaveDeviceMetaData(data.MetaData.DeviceTemplateId, data.MetaData.CreationDateTime),
            data.VariableNamesPrefix, data.VariableNamesPostfix);
    }
}
