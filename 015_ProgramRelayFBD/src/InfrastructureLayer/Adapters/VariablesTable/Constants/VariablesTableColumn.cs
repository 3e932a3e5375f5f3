/*
 * Column identifiers for the variables table, one constant per column.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable.Constants;
internal static class VariablesTableColumn
{
    /// <summary>
    /// Each value comes from nameof, so the string always equals the constant's own identifier;
    /// renaming a constant also changes the text it yields, so any code that matches columns by
    /// that text would then see a different name.
    /// </summary>
    public const string VariableName = nameof(VariableName);
    public const string VariableType = nameof(VariableType);
    public const string IsRetain = nameof(IsRetain);
    public const string DefaultValue = nameof(DefaultValue);
    public const string Comment = nameof(Comment);
    public const string MetaType = nameof(MetaType);
    public const string CatalogPath = nameof(CatalogPath);
    public const string Register = nameof(Register);
    public const string ParameterName = nameof(ParameterName);
    public const string MinValue = nameof(MinValue);
    public const string MaxValue = nameof(MaxValue);
    public const string Visibility = nameof(Visibility);
    public const string ParameterPath = nameof(ParameterPath);
    public const string DisplayFormat = nameof(DisplayFormat);
    public const string EditableByNetwork = nameof(EditableByNetwork);
    public const string ShouldArchive = nameof(ShouldArchive);
    public const string EnumValue = nameof(EnumValue);
    public const string EnumString = nameof(EnumString);
}
