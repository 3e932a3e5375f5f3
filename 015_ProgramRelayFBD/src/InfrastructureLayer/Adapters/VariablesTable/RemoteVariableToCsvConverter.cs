/*
 * Writes remote network variables as CSV text for one device. Header lists the column names, and
 * ConvertTo emits one delimited line per variable in the same column order. Each line also carries
 * the variable's catalog section and the container version fixed at construction.
 */
using Jalmenex.DeviceContainersVer2.ValueObjects;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Settings;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.VariablesTable;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable;
using ProgramRelayFBD.Properties;
using System;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable
{
	sealed class RemoteVariableToCsvConverter :
		BaseVariableToCsvConverter, IVariablesToCsvConverter<RemoteNetworkVariableInfo>, IDeviceForCsvSource
	{
		private readonly int _containerVersion;
		private readonly Guid _deviceId;

		public Guid DeviceId { get { return _deviceId; } }

		public RemoteVariableToCsvConverter(int containerVersion, Guid deviceId)
		{
			_containerVersion = containerVersion;
			_deviceId = deviceId;
		}

		public string Header
		{
			get
			{
				// The column order here must match the value order in ConvertTo, or imported
				// values land under the wrong headings.
				return string.Join(Constants.CsvImportDelimiter,
					Resources.String56,
					Resources.String195,
					Resources.ReadFunction,
					Resources.WriteFunction,
					Resources.String567,
					Resources.String568,
					Resources.String46,
					Resources.VariableTable_MetaTypeName,
					Resources.VariableTable_CatalogPath,
					Resources.VariableTable_ContainerVersion);
			}
		}

		public string ConvertTo(RemoteNetworkVariableInfo variable, VariableCatalogSection variableCatalogSection)
		{
			// Only the name and comment go through SanitizeForCsv; the other values are written as
			// produced. The container version comes from the constructor, so it is identical on
			// every line.
			return string.Join(Constants.CsvImportDelimiter,
				SanitizeForCsv(variable.NameVariable),
				TypeToUserName(variable.TypeVariable),
				ModbusReadFunctionToUserName(variable.VariableModel.ReadFunction),
				ModbusWriteFunctionToUserName(variable.VariableModel.WriteFunction),
				variable.VariableModel.Register.ToString(),
				variable.VariableModel.Bit.ToString(),
				SanitizeForCsv(variable.Comment),
				VariableMetaTypeExtensions.GetVariableMetaType(variable),
				CatalogSectionToUserString(variableCatalogSection),
				_containerVersion);
		}
	}
}
