/*
 * Checks that the rows following each array row in a variables table really are that array's
 * elements, and reports three kinds of mismatch as separate validation results. Each array row is
 * followed by as many element rows as its parsed length, and every element must share the array's
 * catalog, carry the array's element type and have indexes that map to its position. Offending row
 * numbers are collected per kind, grouped and formatted into resource messages. Results of the
 * next validator in the chain follow this one's, and since the method is an iterator nothing runs
 * until the caller enumerates it.
 */
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using Nevron.Diagram;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.Properties;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable.Validation
{
    /// <summary>
    /// Сервис проверки элементов массива на неэкстренную ошибку.
    /// </summary>
    internal sealed class ArrayElementsNonCriticalValidator : BaseVariableTableValidator, IVariableTableValidator
    {
        /// <summary>
        /// Next validator in the chain; null ends the chain after this one.
        /// </summary>
        private readonly IVariableTableValidator _next;

        public ArrayElementsNonCriticalValidator(IVariableTableValidator next = null)
        { 
            _next = next;
        }

        /// <summary>
        /// Проверить массивы в DataTable.
        /// </summary>
        /// <param name="dataTable">Таблица с данными для проверки.</param>
        /// <param name="document">Документ.</param>
        /// <returns>Выявленные ошибки.</returns>
        public IEnumerable<ValidationResult> Validate(DataTable dataTable, DrawingDocument document)
        {
            // One list per kind of error, so a single row can appear in several lists when it
            // breaks more than one rule.
            var elementsWithWrongCatalogRowIndexes = new List<int>();
            var elementsWithWrongTypeRowIndexes = new List<int>();
            var elementsWithWrongIndexRowIndexes = new List<int>();

            // Catalog paths are compared with the invariant culture ignoring case, so "Main" and
            // "MAIN" count as the same catalog.
            bool BelongsToWrongCatalog(int elementRowIndex, string arrayCatalog)
            {
                return !string.Equals(dataTable.Rows[elementRowIndex].GetValue("CatalogPath"), arrayCatalog,
                    System.StringComparison.InvariantCultureIgnoreCase);
            }

            bool HasDifferentType(int elementRowIndex, ArrayType arrayType)
            {
                var elementType = UserNameToType(dataTable.Rows[elementRowIndex].GetValue("VariableType"));
                return elementType != arrayType.ElementType;
            }

            // Parses the indexes out of the element name and asks the array type which flat
            // position they stand for; the element checked at step j must map to j.
            bool HasInvalidRelativeIndex(int elementRowIndex, int expectedElementIndex, ArrayType arrayType)
            {
                var elementName = dataTable.Rows[elementRowIndex].GetValue("VariableName");
                var elementIndices = GetElementIndexCollection(elementName).Indexes;
                return arrayType.GetRationedElementIndex(elementIndices) != expectedElementIndex;
            }

            for (var i = 0; i < dataTable.Rows.Count; ++i)
            {
                var elementType = dataTable.Rows[i].GetValue("VariableType");
                // Only array rows start a check; other rows, including element rows not preceded
                // by an array, are passed over.
                if (UserNameToType(elementType) != VariableType.Array)
                {
                    continue;
                }
                var arrayType = ParseArrayType(elementType);
                var arrayCatalog = dataTable.Rows[i].GetValue("CatalogPath");
                for (var j = 0; j < arrayType.GetLength(); ++j)
                {
                    // Elements are expected directly after the array row: for an array at index 2
                    // of length 3, indexes 3, 4 and 5 are checked with expected positions 0, 1 and
                    // 2.
                    var elementRowIndex = i + j + 1;
                    if (BelongsToWrongCatalog(elementRowIndex, arrayCatalog))
                    {
                        // Reported numbers are the table index plus 3, so the element at index 3
                        // appears as 6 in the message; the other two lists use the same offset.
                        elementsWithWrongCatalogRowIndexes.Add(elementRowIndex + 3);
                    }
                    if (HasDifferentType(elementRowIndex, arrayType))
                    {
                        elementsWithWrongTypeRowIndexes.Add(elementRowIndex + 3);
                    }
                    if (HasInvalidRelativeIndex(elementRowIndex, expectedElementIndex: j, arrayType))
                    {
                        elementsWithWrongIndexRowIndexes.Add(elementRowIndex + 3);
                    }
                }
                // Skips the element rows just checked; with the loop's own increment, an array at
                // index 2 of length 3 resumes the scan at index 6.
                i += arrayType.GetLength();
            }

            // Each kind of error yields at most one result listing all its rows, and a kind with
            // no rows yields nothing.
            if (elementsWithWrongCatalogRowIndexes.Count > 0)
            {
                yield return new ValidationResult(
                    Resources.CsvImport_WrongElementsCatalog, 
                    new[] { string.Format(
                        Resources.CsvImport_WrongElementsCatalogAtRows,
                        GroupConsecutiveNumbers(elementsWithWrongCatalogRowIndexes)) });
            }
            if (elementsWithWrongTypeRowIndexes.Count > 0)
            {
                yield return new ValidationResult(
                    Resources.CsvImport_DifferentArrayElementType,
                    new[] { string.Format(
                        Resources.CsvImport_DifferentArrayElementTypeAtRows,
                        GroupConsecutiveNumbers(elementsWithWrongTypeRowIndexes)) });
            }
            if (elementsWithWrongIndexRowIndexes.Count > 0)
            {
                yield return new ValidationResult(
                    Resources.CsvImport_IncorrectArrayElementsOrder,
                    new[] { string.Format(
                        Resources.CsvImport_IncorrectArrayElementsOrderAtRows,
                        GroupConsecutiveNumbers(elementsWithWrongIndexRowIndexes)) });
            }

            // This validator's results always come before those of the rest of the chain.
            if (_next == null) 
            { 
                yield break; 
            }
            foreach (var validationResult in _next.Validate(dataTable, document))
            {
                yield return validationResult;
            }
        }
    }
}
