/*
 * Checks every row of a network variable table. The name must be non-blank, the type must be Long,
 * Float or Boolean, and the register must be an integer inside the device's Modbus register
 * ranges. Problems are gathered across all rows instead of stopping at the first one and are then
 * turned into messages. If any exist, the chain stops; otherwise the next validator runs.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Presentation;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.Properties;
using Array = System.Array;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable.Validation;

/// <summary>
/// Проверяет чтобы в ключевых колонках были правильные данные
/// </summary>
internal sealed class NetworkVariableTableImportantCellsValidator : BaseVariableTableValidator, IVariableTableCriticalValidator
{
	private readonly IVariableTableCriticalValidator _next;

	public NetworkVariableTableImportantCellsValidator(IVariableTableCriticalValidator next = null)
	{
		_next = next;
	}

	public ValidationResult Validate(DataTable dataTable, DrawingDocument document)
	{
		// The ranges come from the document's device architecture, so the document and its
		// DeviceDescription must be set.
		var modbusRegisterRanges = document.DeviceDescription.Architecture.GetNetworkDescriptions()
			.GetModbusRegisterRanges().ToArray();
		var columnsWithError = new Dictionary<string, List<int>>();
		var booleanTypeRows = new List<int>();
		var outOfRangeRegisterRows = new List<int>();
		// indexRow starts one below StartRowIndex and is incremented at the top of each pass, so
		// the first data row is reported as row 3.
		var indexRow = StartRowIndex - 1;

		foreach (DataRow row in dataTable.Rows)
		{
			indexRow++;
			if (string.IsNullOrWhiteSpace(row.GetValue(CsvVariableTableColumnsName.VariableName)))
			{
				AddInvalidRowToDictionary(columnsWithError, Resources.String56, indexRow);
			}

			var variableType = row.GetValue(CsvVariableTableColumnsName.VariableType);
			// This is an exact, case-sensitive match, so array declarations such as "Long[0..9]"
			// are counted as invalid types here.
			switch (variableType)
			{
				case "Long":
				case "Float":
				case "Boolean":
					break;
				default:
					AddInvalidRowToDictionary(columnsWithError, Resources.VariableType, indexRow);
					break;
			}

			// Boolean is accepted as a type above but is still collected here, so Boolean rows
			// fail the table with a dedicated message rather than an invalid-value one.
			if (variableType == "Boolean")
			{
				booleanTypeRows.Add(indexRow);
			}

			if (!int.TryParse(row.GetValue(CsvVariableTableColumnsName.Register), out int register))
			{
				AddInvalidRowToDictionary(columnsWithError, Resources.String567, indexRow);
			}
			else if (modbusRegisterRanges.Any(range => register < range.Start || register >= range.Start + range.Length))
			{
				outOfRangeRegisterRows.Add(indexRow);
			}
		}

		// Messages come in a fixed order: Boolean rows, out-of-range registers, then per-column
		// invalid values. Only the per-column rows are grouped into consecutive spans; the first
		// two lists are joined as plain numbers.
		var columnErrors = new List<string>();
		if (booleanTypeRows.Count > 0)
		{
			columnErrors.Add(string.Format(Resources.CsvImport_BooleanTypeFoundAtNetVariables,
				Resources.VariableType,
				string.Join(", ", booleanTypeRows)));
		}
		if (outOfRangeRegisterRows.Count > 0)
		{
			columnErrors.Add(string.Format(Resources.CsvImport_ValuesOutOfRangeInColumn, Resources.String567,
				string.Join(", ", outOfRangeRegisterRows)));
		}
		if (columnsWithError.Count > 0)
		{
			columnErrors.AddRange(JoinColumnErrors(columnsWithError));
		}

		if (columnErrors.Count > 0)
		{
			return new ValidationResult(Resources.CsvImport_InvalidDataInImportFile, columnErrors);
		}

		return _next?.Validate(dataTable, document) ?? ValidationResult.Success;
	}
}
