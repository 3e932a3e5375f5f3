/*
 * Fixed display strings for variables-table cells: yes/no flags, data type names, display formats,
 * enum marker, and the name of the logic container.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable.Constants;
internal static class VariablesTableCellText
{
    public const string Yes = "Yes";
    public const string No = "No";
    public const string Long = "Long";
    public const string Float = "Float";
    public const string Boolean = "Boolean";
    public const string LogicContainerName = "Logic";
    public const string Decimal = "Decimal";
    public const string Hex = "Hex";
    public const string BitMask = "BitMask";
    public const string Enum = "Enum";
}
