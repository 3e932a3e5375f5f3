/*
 * Finds register addresses that appear in more than one row. Each row's register text becomes a
 * dictionary key mapped to its row numbers, using the base helper for column errors. Every key
 * with two or more rows yields one message part, and all the parts are joined into a single error;
 * otherwise the next validator runs.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Presentation;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable.Validation
{
	/// <summary>
	/// Проверяет чтобы в колонке адрес не повторялись значения.
	/// </summary>
	internal sealed class NetworkVariableTableRegistersValidator : BaseVariableTableValidator, IVariableTableCriticalValidator
	{
		private readonly IVariableTableCriticalValidator _next;

		public NetworkVariableTableRegistersValidator(IVariableTableCriticalValidator next = null)
		{
			_next = next;
		}

		public ValidationResult Validate(DataTable dataTable, DrawingDocument document)
		{
			var columnsWithError = new Dictionary<string, List<int>>();
			var indexRow = StartRowIndex - 1;

			foreach (var row in dataTable.AsEnumerable())
			{
				indexRow++;
				// Addresses are compared as raw text, so "10" and "010" count as different
				// registers.
				var register = row.GetValue(CsvVariableTableColumnsName.Register);
				AddInvalidRowToDictionary(columnsWithError, register, indexRow);
			}

			var columnErrors = new List<string>();
			foreach (var item in columnsWithError)
			{
				// Rows are added in increasing order, so each list is sorted as
				// GroupConsecutiveNumbers expects: rows 3, 4 and 7 sharing register 10 are shown
				// as "3-4, 7".
				if (item.Value.Count >= 2)
				{
					columnErrors.Add($" {Resources.CsvImport_RegisterAddress} {item.Key} {Resources.CsvImport_InRows} {GroupConsecutiveNumbers(item.Value)}");
				}
			}

			if (columnErrors.Count > 0)
			{
				// The parts are separated by ";" and placed after a colon that follows the
				// duplicates heading.
				var errorRegistersString = string.Join(";", columnErrors);
				return new ValidationResult(Resources.CsvImport_InvalidDataInImportFile, new[] { Resources.CsvImport_CsvAddressValueDublicates + ":" + errorRegistersString });
			}

			return _next?.Validate(dataTable, document) ?? ValidationResult.Success;
		}
	}
}
