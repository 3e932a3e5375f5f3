using System.ComponentModel.DataAnnotations;
using System.Data;

namespace ProgramRelayFBD.ApplicationLayer.VariablesTable;

/// <summary>
/// Валидатор таблицы переменных для критических ошибок.
/// </summary>
public interface IVariableTableCriticalValidator
{
    /// <summary>
    /// Checks only for critical errors in the table.
    /// </summary>
    ValidationResult Validate(DataTable dataTable, DrawingDocument document);
}
