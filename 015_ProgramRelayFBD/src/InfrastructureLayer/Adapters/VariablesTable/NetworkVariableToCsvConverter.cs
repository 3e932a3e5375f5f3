/*
 * Turns one network variable into a CSV line of six semicolon-separated fields, in the same order
 * as the column names in Header, while HeaderDescription gives the matching captions line. The
 * DeviceId it carries is read by the import service through IDeviceForCsvSource, so that catalog
 * sections are matched and created for that device.
 */
using System;
using System.Linq;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.VariablesTable;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable;
using ProgramRelayFBD.Properties;
using static ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.VariablesTable.BaseVariableToCsvConverter;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable
{
    /// <summary>
    /// Конвертер сетевых переменных для Csv файла
    /// </summary>
    internal sealed class NetworkVariableToCsvConverter : BaseVariableToCsvConverter, IVariablesToCsvConverter<NetworkVariableInfo>, IDeviceForCsvSource
    {
        public Guid DeviceId { get; }

        public NetworkVariableToCsvConverter(Guid deviceId)
        {
            DeviceId = deviceId;
        }

        /// <summary>
        /// The import reads this line as its DataTable column names, so the CatalogPath name is
        /// what it looks up for each row's catalog path.
        /// </summary>
        public string Header => string.Join(";", new[] { "VariableName", "VariableType", "Register", "Comment", "MetaType", "CatalogPath" });
        public string HeaderDescription => string.Join(";", new[] { Resources.String56, Resources.VariableType, Resources.String567, Resources.String46, Resources.VariableTable_MetaTypeName, Resources.VariableTable_CatalogPath });

        public string ConvertTo(NetworkVariableInfo variable, VariableCatalogSection variableCatalogSection)
        {
            var variableName    = SanitizeForCsv(variable.NameVariable);
            var variableType    = TypeToUserName(variable.TypeVariable);
            var comment         = SanitizeForCsv(variable.Comment);
            var metaType        = variable.MetaType;
            var catalogPath     = CatalogSectionToUserString(variableCatalogSection);

            // Name and comment pass through SanitizeForCsv; the register is written as the
            // variable model returns it.
            return string.Join(";", variableName, variableType, variable.VariableModel.Register, comment, metaType, catalogPath);
        }

    }
}
