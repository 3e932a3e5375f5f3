using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text.RegularExpressions;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.Properties;
using Array = System.Array;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable.Validation;

/// <summary>
/// Базовый класс для валидации таблиц переменных
/// </summary>
internal abstract class BaseVariableTableValidator
{
	/// <summary>
	/// Строка, с которой начинаются данные в таблице переменных
	/// </summary>
	protected const int StartRowIndex = 3;

	/// <summary>
	/// Добавляет ошибку в словарь ошибок
	/// </summary>
	/// <param name="columnsWithError">Словарь ошибок</param>
	/// <param name="columnName">Имя колонки</param>
	/// <param name="rowIndex">Индекс строки</param>
	protected static void AddInvalidRowToDictionary(IDictionary<string, List<int>> columnsWithError, string columnName, int rowIndex)
	{
		// Rows are appended in the order they are called. GroupConsecutiveNumbers expects them
		// sorted, so callers must add them in ascending order.
		if (columnsWithError.TryGetValue(columnName, out var existingRows))
		{
			existingRows.Add(rowIndex);
		}
		else
		{
			columnsWithError[columnName] = new List<int> { rowIndex };
		}
	}

	/// <summary>
	/// Форматирует ошибки для вывода в одну строку
	/// </summary>
	/// <param name="columnsWithError">Словарь ошибок</param>
	protected static IEnumerable<string> JoinColumnErrors(IDictionary<string, List<int>> columnsWithError)
	{
		foreach (var keyValuePair in columnsWithError)
		{
			var groupedRows = GroupConsecutiveNumbers(keyValuePair.Value);
			yield return string.Format(Resources.CsvImport_InvalidValuesInColumn, keyValuePair.Key, groupedRows);
		}
	}

	/// <summary>
	/// Объединяет группы подряд идущих чисел для вывода в минимальном количестве символов
	/// </summary>
	/// <param name="sortedNumbers">Отсортированный список чисел по возрастанию</param>
	protected static string GroupConsecutiveNumbers(List<int> sortedNumbers)
	{
		// Returns an empty string for null or empty input instead of throwing an exception.
		if (sortedNumbers == null || sortedNumbers.Count == 0)
		{
			return string.Empty;
		}
		var result = sortedNumbers.Aggregate(new List<(int start, int end)>(), (acc, number) =>
		{
			// A number starts a new run unless it is exactly one more than the end of the current
			// run. Example: [3,4,5,8,10,11] becomes "3-5, 8, 10-11".
			if (acc.Count == 0 || number != acc.Last().end + 1)
			{
				acc.Add((number, number));
			}
			else
			{
				var last = acc.Last();
				acc[acc.Count - 1] = (last.start, number);
			}

			return acc;
		});

		return string.Join(", ", result.Select(range =>
			range.start == range.end ? range.start.ToString() : $"{range.start}-{range.end}"));
	}

	/// <summary>
	/// Преобразует строковое наименование типа из таблицы переменных в тип переменной
	/// </summary>
	/// <param name="typeUserName">Наименование типа</param>
	protected static VariableType UserNameToType(string typeUserName)
	{
		// Any string containing both brackets counts as an array, and the detailed format check
		// happens in ParseArrayType. An unknown type name throws NotSupportedException.
		if (typeUserName.Contains('[') && typeUserName.Contains(']'))
		{
			return VariableType.Array;
		}

		return typeUserName switch
		{
			"Boolean" => VariableType.Boolean,
			"Long" => VariableType.Long,
			"Float" => VariableType.Float,
			_ => throw new NotSupportedException(),
		};
	}

	/// <summary>
	/// Парсит значение объявления массива
	/// </summary>
	/// <param name="value">Значение для парсинга</param>
	protected static ArrayType ParseArrayType(string value)
	{
		// If the prefix does not match, the ranges group is empty. The resulting single empty
		// piece then fails the range regex and throws FormatException.
		var match = Regex.Match(value, @"^(?<type>Boolean|Long|Float)\s*\[\s*(?<ranges>.+?)\s*\]$", RegexOptions.IgnoreCase);

		var rangesString = match.Groups["ranges"].Value;

		var ranges = new List<ArrayRange>();
		foreach (var r in rangesString.Split(','))
		{
			var m = Regex.Match(r.Trim(), @"^(?<start>\d+)\.\.(?<end>\d+)$");
			if (!m.Success)
			{
				throw new FormatException();
			}

			// int.Parse throws OverflowException on digit strings that exceed int.
			var start = int.Parse(m.Groups["start"].Value);
			var end = int.Parse(m.Groups["end"].Value);

			ranges.Add(new ArrayRange(start, end));
		}

		var typeName = match.Groups["type"].Value;
		return new ArrayType(UserNameToType(char.ToUpperInvariant(typeName[0]) + typeName.Substring(1).ToLowerInvariant()), ranges);
	}

	/// <summary>
	/// Парсит индексы переменной до объекта класса ElementIndexCollection
	/// </summary>
	/// <param name="elementName">Имя элемента массива</param>
	/// <returns>Возвращает экземпляр класса <see cref="ElementIndexCollection"/>, если индексы нашлись в имени переменной, иначе null</returns>
	protected static ElementIndexCollection GetElementIndexCollection(string elementName)
	{
		// Every bracket group found in the name is collected, so "a[1][2]" gives the indexes {1,
		// 2}.
		var indexMatches = Regex.Matches(elementName, @"\[\s*(\d+(?:\s*,\s*\d+)*)\s*\]");
		if (indexMatches.Count == 0)
		{
			return null;
		}
		else
		{
			return new ElementIndexCollection(indexMatches.Cast<Match>().SelectMany(match => Parser(match.Groups[1].Value)).ToList());

		}

		static IEnumerable<int> Parser(string indexes)
		{
			if (string.IsNullOrEmpty(indexes))
			{
				yield break;
			}

			var strings = indexes.Split(',');
			foreach (var s in strings)
			{
				yield return int.Parse(s.Trim());
			}
		}
	}

	/// <summary>
	/// Equality is based on the index sequence so that instances can serve as Dictionary keys when
	/// detecting duplicates.
	/// </summary>
	protected class ElementIndexCollection
	{
		public IReadOnlyList<int> Indexes { get; }

		public ElementIndexCollection(IReadOnlyList<int> indexes)
		{
			Indexes = indexes;
		}


		public override bool Equals(object obj)
		{
			if (!(obj is ElementIndexCollection other))
			{
				return false;
			}

			return Indexes.SequenceEqual(other.Indexes);
		}
		public override int GetHashCode()
		{
			int hash = 17;
			foreach (var index in Indexes)
			{
				// The result depends on order, so [1,2] and [2,1] hash differently, which matches
				// SequenceEqual. Overflow wraps around silently in the default unchecked context.
				hash = hash * 23 + index;
			}
			return hash;
		}
	}
}
