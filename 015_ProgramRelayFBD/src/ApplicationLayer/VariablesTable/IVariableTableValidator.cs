/*
 * Declares Validate over a DataTable and a DrawingDocument, returning any number of
 * ValidationResult items; the DataAnnotations and System.Data types are written with full names.
 */
using System.Collections.Generic;

namespace ProgramRelayFBD.ApplicationLayer.VariablesTable;

/// <summary>
/// Валидатор таблицы переменных.
/// </summary>
public interface IVariableTableValidator
{
    IEnumerable<System.ComponentModel.DataAnnotations.ValidationResult> Validate(
        System.Data.DataTable dataTable,
        DrawingDocument document);
}
