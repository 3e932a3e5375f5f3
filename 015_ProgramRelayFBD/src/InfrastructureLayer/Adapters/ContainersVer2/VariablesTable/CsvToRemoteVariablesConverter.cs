/*
 * Turns rows of an imported CSV table into NetworkVariableInfo objects for one RS-485 device.
 * ValidateImportDataTable hands the whole table, with this device, to the inherited
 * NetworkVariablesDataTableValidation. Each converted row also changes shared state: its variable
 * model is added to the device. A MappingParameter built from the same row is stored in the
 * repository under the new variable's UniqueId. Converting a row therefore both returns a variable
 * and records it on the device and in the repository.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using Jalmenex.DeviceContainersVer2.ValueObjects;
using Jalmenex.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.VariablesTable
{
	public class CsvToRemoteVariablesConverter :
		CsvToVariablesConverter<NetworkVariableInfo>, IDeviceForCsvSource
	{
		private readonly IRs485DeviceInfo _rs485DeviceInfo;
		private readonly IMappingParameterRepository _mappingParameterRepository;

		/// <summary>
		/// Reports the wrapped device's UniqueId, so the converter can be matched to the device it
		/// imports into.
		/// </summary>
		public Guid DeviceId { get { return _rs485DeviceInfo.UniqueId; } }

		public CsvToRemoteVariablesConverter(IRs485DeviceInfo rs485DeviceInfo, IMappingParameterRepository mappingParameterRepository, ITruncateNameToMaxLengthService truncateNameToMaxLengthService)
			: base(truncateNameToMaxLengthService)
		{
			// Both dependencies are required; a null argument throws at construction rather than
			// on the first imported row.
			_rs485DeviceInfo = rs485DeviceInfo ?? throw new NullReferenceException(nameof(rs485DeviceInfo));
			_mappingParameterRepository = mappingParameterRepository ?? throw new NullReferenceException(nameof(mappingParameterRepository));
		}

		protected override IEnumerable<ValidationResult> ValidateImportDataTable(DrawingDocument document, DataTable dataTable)
		{
			return NetworkVariablesDataTableValidation(document, dataTable, _rs485DeviceInfo);
		}

		protected override NetworkVariableInfo CreateVariableFromCsvRow(DataRow dataRow)
		{
			// The type is parsed first because it picks the device's variable model. It is also
			// reused below to parse the default, minimum and maximum cells.
			var type = UserNameToType((string)dataRow[Resources.String195]);
			var variableModel = _rs485DeviceInfo.CreateVariableModel(type);
			variableModel.Name = (string)dataRow[Resources.String56];
			variableModel.Register = Convert.ToUInt32(dataRow[Resources.String567]);
			var variable = new NetworkVariableInfo(variableModel, Guid.Empty);

			variable.IsRetain = UserStringToBool((string)dataRow[Resources.String346]);
			variable.DefaultValue = new ValuePropertyEx(GetValueFromUserStringByVariableType(type, (string)dataRow[Resources.String260]));
			variable.Comment = (string)dataRow[Resources.String46];

			// Links the model back to the variable before the model is added to the device. The
			// device therefore only ever holds a model that already knows its variable id.
			variableModel.VariableId = variable.UniqueId;
			_rs485DeviceInfo.AddVariableModel(variableModel);

			// The parameter starts with the model's name and type. Its Name is then overwritten by
			// the VariableTable_ParameterName cell, so the two names can differ.
			var mappingParameter = new MappingParameter(variableModel.Name, type, null, null);
			mappingParameter.Name = (string)dataRow[Resources.VariableTable_ParameterName];
			mappingParameter.MinValue = GetValueFromUserStringByVariableType(type, (string)dataRow[Resources.VariableTable_MinimumValue]);
			mappingParameter.MaxValue = GetValueFromUserStringByVariableType(type, (string)dataRow[Resources.VariableTable_MaximumValue]);
			// True only when the cell text equals Resources.VariableTable_VisibleValue exactly;
			// any other text, including an empty cell, gives false. The editable flag below
			// follows the same rule.
			mappingParameter.IsVisible = (string)dataRow[Resources.VariableTable_Visibility] == Resources.VariableTable_VisibleValue;
			// A path equal to Resources.LogicContainerName is stored as null; any other path is
			// kept as written.
			mappingParameter.Path = (string)dataRow[Resources.VariableTable_MappingParameterPath] == Resources.LogicContainerName ?
				null : (string)dataRow[Resources.VariableTable_MappingParameterPath];
			mappingParameter.MappingType = UserStringToMappingType((string)dataRow[Resources.VariableTable_MappingType]);
			mappingParameter.IsEditable = (string)dataRow[Resources.VariableTable_EditableByNetwork] == Resources.VariableTable_EditableYesValue;
			mappingParameter.IsArchivable = UserStringToBool((string)dataRow[Resources.VariableTable_Archivable]);

			// Stored under the same UniqueId that was written into variableModel.VariableId, so
			// the variable, its device model and its mapping parameter share one key.
			_mappingParameterRepository.Store(variable.UniqueId, mappingParameter);

			return variable;
		}

		/// <summary>
		/// Exact, case-sensitive comparisons against the four resource strings. Text matching none
		/// of them is not rejected; it yields the raw enum value -1.
		/// </summary>
		private static MappingTypeEnum UserStringToMappingType(string userString)
		{
			if (userString == Resources.VariableTable_DecimalMappingType)
			{
				return MappingTypeEnum.Dec;
			}
			if (userString == Resources.VariableTable_HexMappingType)
			{
				return MappingTypeEnum.Hex;
			}
			if (userString == Resources.VariableTable_BinaryMappingType)
			{
				return MappingTypeEnum.Bin;
			}
			if (userString == Resources.VariableTable_EnumMappingType)
			{
				return MappingTypeEnum.Enum;
			}
			return unchecked((MappingTypeEnum)(-1));
		}
	}
}
