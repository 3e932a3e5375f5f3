/*
 * Validates an array range declaration such as "[0..9]" entered for a variable and returns a
 * localized error for the first rule it breaks. The text must match the bracketed range format,
 * hold only one range, have start and end that parse as unsigned integers, have start below end,
 * and span fewer than MaxArrayLength steps.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable.Validation
{
	/// <summary>
	/// Проверяет соответствие переменной допустимым значениям объявления массива
	/// </summary>
	public sealed class ArrayVariableRangeValidator : ValidationAttribute
	{
		/// <summary>
		/// Accepts one or more comma-separated "start..end" pairs, so multi-dimensional input
		/// passes this check and gets its own message further down.
		/// </summary>
		private const string ArrayRangePattern = @"^\s*\[\s*\d+\.\.\d+(\s*,\s*\d+\.\.\d+)*\s*\]$";
		private const string RangesPattern = @"^\[\s*(?<ranges>.+?)\s*\]$";
		private const uint MaxArrayLength = 256;

		protected override ValidationResult IsValid(object value, ValidationContext validationContext)
		{
			var stringValue = value?.ToString() ?? string.Empty;

			var match = Regex.Match(stringValue, ArrayRangePattern, RegexOptions.IgnoreCase);
			if (!match.Success)
			{
				return new ValidationResult(Resources.VariableTable_WrongArrayRangeFormat);
			}

			match = Regex.Match(stringValue, RangesPattern, RegexOptions.IgnoreCase);
			var ranges = match.Groups["ranges"].Value.Split(',');
			if (ranges.Length > 1)
			{
				return new ValidationResult(Resources.VariableTable_ArrayMustBeOneDimensional);
			}

			var m = Regex.Match(ranges[0], @"^\s*(?<start>\d+)\.\.(?<end>\d+)$");
			if (!m.Success)
			{
				return new ValidationResult(Resources.VariableTable_WrongArrayRangeFormat);
			}

			// The digits-only groups can still overflow uint, for example "[0..5000000000]", which
			// fails here with the range message.
			if (!uint.TryParse(m.Groups["start"].Value, out var start) || !uint.TryParse(m.Groups["end"].Value, out var end))
			{
				return new ValidationResult(string.Format(Resources.VariableTable_ArrayStartOrEndIndexMustBeInRange,
					uint.MinValue, uint.MaxValue));
			}

			if (start >= end)
			{
				return new ValidationResult(Resources.VariableTable_ArrayEndMustBeLessThenStart);
			}

			// end - start is one less than the element count, and start < end rules out underflow:
			// "[0..255]" gives 255 and passes with 256 elements, while "[0..256]" gives 256 and
			// fails.
			if (end - start >= MaxArrayLength)
			{
				return new ValidationResult(string.Format(Resources.VariableTable_ArrayLengthIsMoreThanPermitted, MaxArrayLength));
			}

			return ValidationResult.Success;
		}
	}
}
