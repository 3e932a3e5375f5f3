/*
 * Turns one RAM variable into a CSV line of seven semicolon-separated fields in the order of
 * Header, with HeaderDescription supplying the captions line. Array variables are written with
 * their array type name and an empty default value, other variables with their plain type name and
 * default value.
 */
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.VariablesTable;
using ProgramRelayFBD.Properties;
using static ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.VariablesTable.BaseVariableToCsvConverter;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable
{
    /// <summary>
    /// Конвертер переменных RAM во внешний Csv файл
    /// </summary>
    internal sealed class RamVariableToCsvConverter : BaseVariableToCsvConverter, IVariablesToCsvConverter<BaseVariableInfo>
    {
        public string Header => string.Join(";", new[] { "VariableName", "VariableType", "IsRetain", "DefaultValue", "Comment", "MetaType", "CatalogPath" });
        public string HeaderDescription => string.Join(";", new[] { Resources.String56, Resources.VariableType, Resources.String346, Resources.String260, Resources.String46, Resources.VariableTable_MetaTypeName, Resources.VariableTable_CatalogPath });

        public string ConvertTo(BaseVariableInfo variable, VariableCatalogSection variableCatalogSection)
        {
            var variableName    = SanitizeForCsv(variable.NameVariable);
            var arr             = variable as ArrayVariableInfo;
            // For an array the type column holds the text from ArrayTypeToUserName rather than the
            // plain type name.
            var variableType    = (arr == null) ? TypeToUserName(variable.TypeVariable) : ArrayTypeToUserName(arr.ArrayType);
            var isRetain        = BoolToUserString(variable.IsRetain);

            // An array has no single default value here, so the column stays empty; for other
            // variables DefaultValue.Value is written with ToString.
            var defaultValue    = (arr == null) ? variable.DefaultValue.Value.ToString() : string.Empty;
            var comment         = SanitizeForCsv(variable.Comment);
            var metaType        = variable.MetaType;
            var catalogPath     = CatalogSectionToUserString(variableCatalogSection);

            // Field order must stay in line with Header so that each value falls under its column
            // name when the file is read back.
            return string.Join(";", variableName, variableType, isRetain, defaultValue, comment, metaType, catalogPath);
        }
    }
}
