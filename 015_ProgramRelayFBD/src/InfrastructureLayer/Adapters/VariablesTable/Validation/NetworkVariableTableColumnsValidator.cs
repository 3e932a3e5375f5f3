/*
 * Makes sure an imported variable table has the name, type and register columns. Every missing
 * column is gathered into one error, quoted and comma-separated. The table goes on to the next
 * validator in the chain only when all three columns exist, and the result is success when there
 * is no next validator.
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
/// Проверяет что в таблице есть необходимые колонки
/// </summary>
internal sealed class NetworkVariableTableColumnsValidator : IVariableTableCriticalValidator
{
	/// <summary>
	/// The next validator in the chain; when it is null, the chain ends with success.
	/// </summary>
	private readonly IVariableTableCriticalValidator _next;

	public NetworkVariableTableColumnsValidator(IVariableTableCriticalValidator next = null)
	{
		_next = next;
	}

	public ValidationResult Validate(DataTable dataTable, DrawingDocument document)
	{
		var missingColumns = new List<string>();

		if (!dataTable.Columns.Contains(CsvVariableTableColumnsName.VariableName))
		{
			missingColumns.Add("\"" + Resources.String56 + "\"");
		}
		if (!dataTable.Columns.Contains(CsvVariableTableColumnsName.VariableType))
		{
			missingColumns.Add("\"" + Resources.VariableType + "\"");
		}
		if (!dataTable.Columns.Contains(CsvVariableTableColumnsName.Register))
		{
			missingColumns.Add("\"" + Resources.String567 + "\"");
		}

		if (missingColumns.Any())
		{
			return new ValidationResult(Resources.CsvImport_InvalidDataInImportFile, new[] { $"{Resources.CsvImport_MissingColumns} {string.Join(", ", missingColumns)}" });
		}

		return _next?.Validate(dataTable, document) ?? ValidationResult.Success;
	}
}
