using System;
using System.Globalization;
using System.Linq;
using System.Net;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.DeviceContainersVer2.Entities;
using Jalmenex.DeviceContainersVer2.ValueObjects;
using Jalmenex.ExternalInterfaces.Interfaces;

namespace ContainerParametersModule.DomainLayer;

/// <summary>
/// A parameter of a container of the device as the user sees it: its value in the form shown,
/// which an IP address takes as four numbers with dots, and the error of its last reading or
/// writing.
/// </summary>
public class ContainerParameter
{
    private readonly Type _type;
    private readonly int _size;

    public ContainerParameter(string containerName, Parameter parameter)
    {
        ContainerName = containerName;
        DisplayName = parameter.DisplayName?.Trim('"');
        UniqueId = parameter.UniqueId;
        Register = parameter.GetModbusRegister().ParseWithHexRecognitionAsInt();
        IsIpAddress = parameter.DisplayType.MappingType == MappingTypeEnum.IpAddress;
        _type = parameter.ValueType.Type;
        _size = parameter.GetTypeSize();
    }

    public string ContainerName { get; }

    public string DisplayName { get; }

    public int UniqueId { get; }

    public int Register { get; }

    public bool IsIpAddress { get; }

    /// <summary>
    /// Null until the value is read from the device or entered.
    /// </summary>
    public string Value { get; set; }

    public string Error { get; set; }

    /// <summary>
    /// Set when the user entered the value; the next writing sends it.
    /// </summary>
    public bool IsModified { get; set; }

    /// <summary>
    /// The parameter as the host reads it, or writes its value.
    /// </summary>
    public ModbusParameter ToModbusParameter()
    {
        return new ModbusParameter(UniqueId, Register, _type, _size, Value == null ? null : ToDeviceValue(Value));
    }

    /// <summary>
    /// Takes the value and the error that the host answered.
    /// </summary>
    public void Take(ModbusParameter parameter, string error)
    {
        Error = error;
        if (error == null)
        {
            Value = parameter.Value == null ? null : FromDeviceValue(parameter.Value);
            IsModified = false;
        }
    }

    /// <summary>
    /// The device keeps an IP address as a number whose first byte is the highest.
    /// </summary>
    private string FromDeviceValue(string value)
    {
        return IsIpAddress
            ? new IPAddress(Enumerable.Reverse(BitConverter.GetBytes(uint.Parse(value, CultureInfo.InvariantCulture))).ToArray()).ToString()
            : value;
    }

    private string ToDeviceValue(string value)
    {
        return IsIpAddress
            ? BitConverter.ToUInt32(Enumerable.Reverse(IPAddress.Parse(value).GetAddressBytes()).ToArray(), 0).ToString(CultureInfo.InvariantCulture)
            : value;
    }
}
