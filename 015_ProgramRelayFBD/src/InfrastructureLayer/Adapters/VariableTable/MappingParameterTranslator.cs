/*
 * Converts mapping types between the application enum and the device-container enum, each member
 * to the one of the same name. Both directions throw NotSupportedException for anything else, so a
 * new member in either enum must be added to both switches.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable
{
    using System;
    using ApplicationLayer.ContainersVer2.VariableTable;
    using Jalmenex.DeviceContainersVer2.ValueObjects;

    internal sealed class MappingParameterTranslator
    {
        internal static MappingType From(MappingTypeEnum value)
        {
            return value switch
            {
                MappingTypeEnum.Decimal => MappingType.Decimal,
                MappingTypeEnum.Hex => MappingType.Hex,
                MappingTypeEnum.Binary => MappingType.Binary,
                MappingTypeEnum.Enum => MappingType.Enum,
                _ => throw new NotSupportedException()
            };
        }

        internal static MappingTypeEnum To(MappingType value)
        {
            return value switch
            {
                MappingType.Decimal => MappingTypeEnum.Decimal,
                MappingType.Hex => MappingTypeEnum.Hex,
                MappingType.Binary => MappingTypeEnum.Binary,
                MappingType.Enum => MappingTypeEnum.Enum,
                _ => throw new NotSupportedException()
            };
        }
    }
}
