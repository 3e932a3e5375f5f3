using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Presentation;
using ProgramRelayFBD.Properties;
using Array = System.Array;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable.Validation;

/// <summary>
/// Проверяет корректность объявлений массива в таблице переменных
/// </summary>
internal sealed class ArrayRangeAtVariableTableValidator : BaseVariableTableValidator, IVariableTableCriticalValidator
{
	/// <summary>
	/// Upper bound on the length of any one range of a declared array, compared against
	/// ArrayRange.GetLength.
	/// </summary>
	private const int MaxArrayLength = 256;

	/// <summary>
	/// Next validator in the chain; when null, a table that passes here counts as valid.
	/// </summary>
	private readonly IVariableTableCriticalValidator _next;

	public ArrayRangeAtVariableTableValidator(IVariableTableCriticalValidator next = null)
	{
		_next = next;
	}

	public ValidationResult Validate(DataTable dataTable, DrawingDocument document)
	{
		//Проверяет, что объявленный массив имеет один размер (двумерные массивы не поддерживаются)
		bool IsArrayMultiDimensional(ArrayType arrayType)
		{
			return arrayType.Ranges.Count > 1;
		}

		//Если размер массива больше максимального допустимого, возвращается ошибка
		bool IsArrayLengthMoreThanMaxAllowedValue(ArrayType arrayType)
		{
			return arrayType.Ranges.Any(range => range.GetLength() > MaxArrayLength);
		}

		//Таблица переменных должна быть в том же порядке, что и перечислены элементы массива.
		//Если размер объявленного массива больше чем в файле, то возвращается ошибка
		bool IsArrayGappingByFileEnd(ArrayType arrayType, int rowIndex)
		{
			// The declaration row plus its GetLength element rows must fit in the table. Example:
			// a length of 4 declared at row index 5 needs rows 6 to 9, so the table needs at least
			// 10 rows.
			return arrayType.GetLength() + 1 + rowIndex > dataTable.Rows.Count;
		}

		//Проверяет, что имя переменной является элементом массива. Если нет, то возвращается ошибка
		bool IsArrayGappingByVariable(string variableName, string arrayName)
		{
			return !IsVariableArrayElement(variableName, arrayName);
		}

		//Проверяет, что количество элементов не больше чем размер массива в таблице 
		bool IsElementsCountMoreThanArrayLength(string variableName, string arrayName)
		{
			// Used on the row just after the last expected element; a match means the file lists
			// more elements than the declaration allows.
			return IsVariableArrayElement(variableName, arrayName);
		}

		//Проверяет, соответствует ли имя переменной формату элемента массива
		bool IsVariableArrayElement(string variableName, string arrayName)
		{
			var escapedName = Regex.Escape(arrayName);
			// The array name is escaped so that characters like '.' or '[' in it match literally.
			// The pattern accepts "Name[3]" and "Name[ 1 , 2 ]" but not "Name3" or "Name[]".
			var pattern = "^" + escapedName + "\\[\\s*\\d+\\s*(?:,\\s*\\d+\\s*)*\\]$";
			return Regex.IsMatch(variableName, pattern);
		}

		//Проверяет, что индексы элементов массива соответствуют объявленному размеру
		bool IsElementIndexOutOfRange(ElementIndexCollection elementIndexes, ArrayType arrayType)
		{
			// An element must give exactly one index per declared range, and each index must lie
			// within that range's inclusive StartIndex..EndIndex.
			return elementIndexes.Indexes.Count != arrayType.Ranges.Count
				|| elementIndexes.Indexes.Where((elementIndex, p) => elementIndex < arrayType.Ranges[p].StartIndex || elementIndex > arrayType.Ranges[p].EndIndex).Any();
		}

		//Проверяет, что тип элемента массива соответствует типу, указанному в объявлении массива
		bool IsElementTypeDifferentFromArrayType(DataRow row, ArrayType arrayType)
		{
			//Если тип переменной соответствует наименованию типа массива, пропустить проверку
			if (UserNameToType(row.GetValue(CsvVariableTableColumnsName.VariableType)) == arrayType.ElementType)
			{
				return false;
			}

			//Разрешать элементы массива заполнять значениями 0 и 1 для совместимости
			var defaultValue = row.GetValue(CsvVariableTableColumnsName.DefaultValue);
			// A cell of 0 or 1 is accepted even when the element's type differs from the array's
			// element type.
			if (defaultValue == "0" || defaultValue == "1")
			{
				return false;
			}

			return true;
		}

		//Контейнер для сохранения строк с ошибкой на основе типа ошибки
		var columnsWithError = new Dictionary<string, List<int>>();

		//Проверяет, что индексы элементов в описании переменных соответствуют индексам перечисленым в выбранном массиве
		//Проверяет, что типы элементов в таблице переменных соответствуют типу массива
		for (var i = 0; i < dataTable.Rows.Count; i++)
		{
			var variableType = dataTable.Rows[i].GetValue(CsvVariableTableColumnsName.VariableType);
			if (UserNameToType(variableType) == VariableType.Array)
			{
				// ParseArrayType throws FormatException when a range is not of the form "a..b".
				var arrayType = ParseArrayType(variableType);

				if (IsArrayMultiDimensional(arrayType))
				{
					// The loop stops at the first faulty declaration, so only that single row gets
					// reported.
					AddInvalidRowToDictionary(columnsWithError, Resources.VariableType, i + StartRowIndex);
					return new ValidationResult(Resources.CsvImport_InvalidDataInImportFile, JoinColumnErrors(columnsWithError));
				}

				if (IsArrayLengthMoreThanMaxAllowedValue(arrayType))
				{
					return new ValidationResult(Resources.CsvImport_InvalidDataInImportFile, new[] { string.Format(Resources.CsvImport_IncorrectArrayLength, i + StartRowIndex) });
				}

				if (IsArrayGappingByFileEnd(arrayType, i))
				{
					return new ValidationResult(Resources.CsvImport_InvalidDataInImportFile,
						new[] { string.Format(Resources.CsvImport_ExpectedArrayElementAtRow, dataTable.Rows.Count + StartRowIndex) });
				}

				var arrayName = dataTable.Rows[i].GetValue(CsvVariableTableColumnsName.VariableName);
				var incorrectElementsTypes = new List<int>();
				var elementIndexesToRowNumber = new Dictionary<ElementIndexCollection, int>();
				// Element rows must come straight after the declaration, in order, one row per
				// element.
				for (var j = 0; j < arrayType.GetLength(); j++)
				{
					// Offset by one so that the declaration row itself is skipped.
					var elementRowIndex = i + j + 1;
					var elementVariableName = dataTable.Rows[elementRowIndex].GetValue(CsvVariableTableColumnsName.VariableName);

					if (IsArrayGappingByVariable(elementVariableName, arrayName))
					{
						return new ValidationResult(Resources.CsvImport_InvalidDataInImportFile, new[] { string.Format(Resources.CsvImport_ExpectedArrayElementAtRow, elementRowIndex + StartRowIndex) });
					}

					var elementIndexes = GetElementIndexCollection(elementVariableName);
					if (elementIndexes == null || IsElementIndexOutOfRange(elementIndexes, arrayType))
					{
						return new ValidationResult(Resources.CsvImport_InvalidDataInImportFile, new[] { string.Format(Resources.CsvImport_IncorrectArrayLength, elementRowIndex + StartRowIndex) });
					}


					// Keys compare by index sequence through ElementIndexCollection.Equals, so a
					// repeated index is reported together with the row where it first appeared.
					if (!elementIndexesToRowNumber.TryAdd(elementIndexes, elementRowIndex))
					{
						return new ValidationResult(Resources.CsvImport_InvalidDataInImportFile, new[] { string.Format(Resources.CsvImport_ElementIndexesAreDuplicated, elementIndexesToRowNumber[elementIndexes] + StartRowIndex, elementRowIndex + StartRowIndex) });
					}

					if (IsElementTypeDifferentFromArrayType(dataTable.Rows[elementRowIndex], arrayType))
					{
						// Type mismatches are collected across the whole array rather than ending
						// the check, so that all of them appear in one message.
						incorrectElementsTypes.Add(elementRowIndex + StartRowIndex);
					}
				}

				if (incorrectElementsTypes.Count > 0)
				{
					return new ValidationResult(Resources.CsvImport_InvalidDataInImportFile, new[] { string.Format(Resources.CsvImport_IncorrectArrayElementType, GroupConsecutiveNumbers(incorrectElementsTypes)) });
				}

				//Добавляет к i длину массива +1, чтобы пропустить проверку порядка элементов массива в таблице 
				i += arrayType.GetLength();

				//Если на следующей строке после перечисленных элементов массива находится окончание таблицы, то конец проверки
				if (i + 1 >= dataTable.Rows.Count)
				{
					// The table ends right after the array, so there is no following row left to
					// test as an extra element.
					break;
				}

				//Если следующий элемент после объявленного массива является его элементом, то возвращается ошибка
				if (IsElementsCountMoreThanArrayLength(dataTable.Rows[i + 1].GetValue(CsvVariableTableColumnsName.VariableName), arrayName))
				{
					return new ValidationResult(Resources.CsvImport_InvalidDataInImportFile, new[] { string.Format(Resources.CsvImport_IncorrectArrayLength, i + 1 + StartRowIndex) });
				}
			}
		}

		return _next?.Validate(dataTable, document) ?? ValidationResult.Success;
	}
}
