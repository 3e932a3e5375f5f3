/*
 * Converts CSV rows into RemoteNetworkVariableInfo objects for one RS-485 device, and checks an
 * import table before conversion. For each row, a model is created from the type cell and its bit,
 * register and Modbus read/write functions are filled in. The model is then wrapped in a variable
 * carrying the device's group name, linked to it by id, and added to the device.
 * ValidateImportDataTable is a lazy iterator. It compares Boolean rows with each other, and
 * compares Long, Float and Boolean rows with this device's variables already in the document. A
 * container-version-2 rule on read/write functions is checked last.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable
{
	public sealed class CsvToRemoteVariablesConverter :
		CsvToVariablesConverter<RemoteNetworkVariableInfo>, IDeviceForCsvSource
	{
		private readonly IRs485DeviceInfo _rs485DeviceInfo;

		/// <summary>
		/// Exposes the device's UniqueId, so the converter can be matched to the device it imports
		/// into.
		/// </summary>
		public Guid DeviceId { get { return _rs485DeviceInfo.UniqueId; } }

		public CsvToRemoteVariablesConverter(IRs485DeviceInfo rs485DeviceInfo, ITruncateNameToMaxLengthService truncateNameToMaxLengthService)
			: base(truncateNameToMaxLengthService)
		{
			_rs485DeviceInfo = rs485DeviceInfo ?? throw new ArgumentNullException(nameof(rs485DeviceInfo));
		}

		public override RemoteNetworkVariableInfo CreateVariableFromCsvRow(DataRow dataRow)
		{
			IRs485VariableInfo variableModel = _rs485DeviceInfo.CreateVariableModel(UserNameToType((string)dataRow[Resources.String195]));

			// Convert.ChangeType throws when a bit or register cell cannot be converted to uint,
			// for example text or a negative number. A bad row therefore stops conversion instead
			// of producing a variable.
			variableModel.Bit = (uint)Convert.ChangeType(dataRow[Resources.String568], typeof(uint));
			variableModel.Register = (uint)Convert.ChangeType(dataRow[Resources.String567], typeof(uint));
			variableModel.ReadFunction = UserNameToModbusReadFunction((string)dataRow[Resources.ReadFunction]);
			variableModel.WriteFunction = UserNameToModbusWriteFunction((string)dataRow[Resources.WriteFunction]);

			// Built only after the model is fully populated, taking the device's current group
			// name.
			var variable = new RemoteNetworkVariableInfo(variableModel, _rs485DeviceInfo.GetGroupName(), Guid.Empty);

			// The model is linked to its variable before AddVariableModel, so the device never
			// holds an unlinked model.
			variableModel.VariableId = variable.UniqueId;
            variable.NameVariable = (string)dataRow[Resources.String56];
            variable.Comment = (string)dataRow[Resources.String46];
            _rs485DeviceInfo.AddVariableModel(variableModel);

            return variable;
		}

		/// <summary>
		/// Being an iterator, none of these checks runs until the result is enumerated. Each block
		/// yields at most one ValidationResult, in the order written.
		/// </summary>
		protected override IEnumerable<ValidationResult> ValidateImportDataTable(DrawingDocument document, DataTable dataTable)
		{
			// Existing variables of this device only, matched by the owning device's UniqueId, so
			// variables on other devices never cause a conflict.
			var deviceVariables = document.ManagerInfoVariables.GetVariables(
				 t => t is RemoteNetworkVariableInfo nvi && nvi.VariableModel.DeviceModelInfo.UniqueId == _rs485DeviceInfo.UniqueId)
				.OfType<RemoteNetworkVariableInfo>().ToList();

			// csv bool bit intersection
			{
				// Checks the CSV against itself. Boolean rows are grouped by (register, bit); for
				// example, two Boolean rows at register 10, bit 3 form a group of two and fail.
				// One message is yielded however many groups collide.
				if (dataTable.Rows.Cast<DataRow>()
					.Where(r => UserNameToType((string)r[Resources.String195]) == VariableType.Boolean)
					.Select(r => new { Register = Convert.ToUInt32(r[Resources.String567]), Bit = Convert.ToUInt32(r[Resources.String568]) })
					.GroupBy(t => new { t.Register, t.Bit })
					.Any(g => g.Count() > 1))
				{
					yield return new ValidationResult("csv: " + Resources.CsvImport_BoolBitIntersection);
				}
			}

			// long register intersection
			{
				// A CSV Long row fails when its register equals the register of an existing Long
				// variable. Only Long is compared against Long, and the register cell is supplied
				// as the last argument.
				var longRegisterVariables = deviceVariables.Where(v => v.TypeVariable == VariableType.Long).ToArray();

				if (TryCheckValidation(dataTable,
					longRegisterVariables,
					(row, variables) => UserNameToType((string)row[Resources.String195]) == VariableType.Long &&
						variables.OfType<INetworkVariableInfo>().Any(nvi => nvi.VariableModel.Register == Convert.ToUInt32(row[Resources.String567])),
					Resources.CsvImport_LongRegisterIntersection, out var longRegisterValidation, row => (string)row[Resources.String567]))
				{
					yield return longRegisterValidation;
				}
			}

			// float register intersection
			{
				// Same rule as the Long check, applied to Float rows against existing Float
				// variables by register.
				var floatRegisterVariables = deviceVariables.Where(v => v.TypeVariable == VariableType.Float).ToArray();

				if (TryCheckValidation(dataTable,
					floatRegisterVariables,
					(row, variables) => UserNameToType((string)row[Resources.String195]) == VariableType.Float &&
						variables.OfType<INetworkVariableInfo>().Any(nvi => nvi.VariableModel.Register == Convert.ToUInt32(row[Resources.String567])),
					Resources.CsvImport_FloatRegisterIntersection, out var floatRegisterValidation, row => (string)row[Resources.String567]))
				{
					yield return floatRegisterValidation;
				}
			}

			// boolean bit intersection
			{
				// A Boolean clash needs both register and bit to match. An existing register 5,
				// bit 2 clashes with a row at register 5, bit 2, but not with one at register 5,
				// bit 3. This reuses the same message as the CSV-only check above, so that message
				// can be yielded twice.
				var booleanBitVariables =
					deviceVariables.Where(v => v.TypeVariable == VariableType.Boolean).ToArray();

				if (TryCheckValidation(dataTable,
					booleanBitVariables,
					(row, variables) => UserNameToType((string)row[Resources.String195]) == VariableType.Boolean &&
				   variables.OfType<INetworkVariableInfo>().Any(nvi =>
					   nvi.VariableModel.Bit == Convert.ToUInt32(row[Resources.String568]) && nvi.VariableModel.Register == Convert.ToUInt32(row[Resources.String567])),
					Resources.CsvImport_BoolBitIntersection,
					out var booleanBitValidation,
					row => (string)row[Resources.String568]))
				{
					yield return booleanBitValidation;
				}
			}

			// v2 read/write function validation
			{
				// Applies only when the device family uses container version 2. A row fails when
				// both its read and its write function are non-zero; a row with only one of them
				// set passes.
				if (document.DeviceDescription.DeviceFamily.VersionContainers == 2 &&
					dataTable.Rows.Cast<DataRow>().Any(r => UserNameToModbusReadFunction((string)r[Resources.ReadFunction]) != 0 && UserNameToModbusWriteFunction((string)r[Resources.WriteFunction]) != 0))
				{
					yield return new ValidationResult(Resources.CsvImport_V2ReadWriteFuncValidation);
				}
			}
		}
	}
}
