namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable.Constants;

/// <summary>
/// Separators of the variable table CSV format; changing them breaks existing files.
/// </summary>
static class CsvFileSeparators
{
    /// <summary>
    /// Разделитель значений в строке.
    /// </summary>
    public const string ColumnDelimiter = ";";

    /// <summary>
    /// Разделитель значений перечислимых типов.
    /// </summary>
    public const string EnumDelimiter = "|";

    /// <summary>
    /// Splits catalog paths stored in CSV with a backslash.
    /// </summary>
    internal const char CsvCatalogPathSplitter = '\\';
}
