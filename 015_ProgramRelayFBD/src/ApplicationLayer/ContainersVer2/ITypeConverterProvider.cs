/*
 * Returns a System.ComponentModel TypeConverter chosen by a parameter's data type, descriptor
 * section and parameter type, with enum strings and an integer code page also supplied.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Jalmenex.DeviceContainersVer2.Entities;
using Jalmenex.DeviceContainersVer2.ValueObjects;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

public interface ITypeConverterProvider
{
    TypeConverter GetByParameterDataType(DataType dataType, DescriptorSection descriptorSection, ParameterType parameterType, IEnumerable<string> enumStrings, int codePage);
}
