namespace Jalmenex.ProgrammableRelay.Presentation
{
    /// <summary>
    /// Columns of a table of variables that is read from a CSV file.
    /// </summary>
    public static class CsvVariableTableColumnsName
    {
        public const string VariableName = "VariableName";

        public const string VariableType = "VariableType";

        public const string Register = "Register";

        public const string DefaultValue = "DefaultValue";
    }
}
