/*
 * Four mappings with implicit values Decimal 0, Hex 1, Binary 2 and Enum 3, each tagged with a
 * MyDescription key; reordering them changes those numbers.
 */
using Jalmenex.General;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.VariableTable;

public enum MappingType
{
    [MyDescription("VariableTable_DecimalMappingType")]
    Decimal,

    [MyDescription("VariableTable_HexMappingType")]
    Hex,

    [MyDescription("VariableTable_BinaryMappingType")]
    Binary,

    [MyDescription("VariableTable_EnumMappingType")]
    Enum
}
