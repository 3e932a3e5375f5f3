/*
 * Immutable description of one Modbus register write: register, value type and size, plus the
 * value or the error text produced for it.
 */
using System;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.DeviceSettings.BoundaryDataObjects;

internal sealed class ModbusParameter
{
    public int UniqueId { get; }

    public int Register { get; }

    public Type Type { get; }

    public int Size { get; }

    public string Value { get; init; }

    public string Error { get; init; }

    public ModbusParameter(int uniqueId, int register, Type type, int size)
    {
        Register = register;
        Type = type;
        Size = size;
        UniqueId = uniqueId;
    }

    /// <summary>
    /// Returns a copy that carries the value; Error is not copied, so adding a value drops any
    /// earlier error, and a null value throws.
    /// </summary>
    public ModbusParameter AddValue(string value)
    {
        return new ModbusParameter(UniqueId, Register, Type, Size)
        {
            Value = value ?? throw new ArgumentNullException(nameof(value))
        };
    }

    /// <summary>
    /// Keeps the current value next to the error so the failing value can still be shown.
    /// </summary>
    public ModbusParameter MarkAsError(string error)
    {
        return new ModbusParameter(UniqueId, Register, Type, Size)
        {
            Value = Value, Error = error
        };
    }
}
