using System;

namespace MasterModbus.Application.Variables;

/// <summary>
/// An edit of one setting of a slave device variable: the value typed by the user and the variable
/// it is meant for.
/// </summary>
public sealed class ChangeValueCommandWithVariableModel
{
    public object Value { get; }
    public Guid VariableUniqueId { get; }
    public Guid DeviceUniqueId { get; }

    public ChangeValueCommandWithVariableModel(object value, Guid variableUniqueId, Guid deviceUniqueId)
    {
        Value = value;
        VariableUniqueId = variableUniqueId;
        DeviceUniqueId = deviceUniqueId;
    }
}
