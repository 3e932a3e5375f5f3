/*
 * The JSON shape of one metadata variable. It converts to and from DeviceMetaDataVariable, storing
 * the data type as its integer value.
 */
using System;
using Jalmenex.DeviceTemplates.DomainLayer;
using Jalmenex.ProgrammableRelay;

namespace Jalmenex.DeviceTemplates.InfrastructureLayer.Adapters.StoreModels
{
    public sealed class VariableMetaDataStoreModel
    {
        public string? Name { get; init; }

        public int DataType { get; init; }

        public uint Register { get; init; }

        public string? Comment { get; init; }

        public static VariableMetaDataStoreModel From(DeviceMetaDataVariable m)
        {
            return new VariableMetaDataStoreModel
            {
                Name = m.VariableName,
                Comment = m.Comment,
                DataType = (int) m.VariableDataType,
                Register = m.VariableRegister
            };
        }

        /// <summary>
        /// Enum.ToObject accepts any integer, so a stored number that matches no VariableType
        /// member still gives a value. Null names or comments pass through despite the ! operators.
        /// </summary>
        public DeviceMetaDataVariable CreateDeviceMetaDataVariable()
        {
            return new DeviceMetaDataVariable(Name!,
                (VariableType) Enum.ToObject(typeof(VariableType), DataType),
                Register, 
                Comment!);
        }
    }
}
