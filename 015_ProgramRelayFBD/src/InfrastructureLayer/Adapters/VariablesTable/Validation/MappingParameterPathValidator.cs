/*
 * Validates a backslash-separated parameter path. The text is first checked by the code-page
 * service taken from the validation context, and then structural rules run in order; the first
 * failing rule returns its message. A FormatException from the service becomes a failed result
 * with the exception message.
 */
using System;
using System.ComponentModel.DataAnnotations;
using ProgramRelayFBD.ApplicationLayer.Services;
using ProgramRelayFBD.ApplicationLayer.Services.Settings;
using ProgramRelayFBD.ApplicationLayer.Services.Settings.Storage;
using ProgramRelayFBD.ApplicationLayer.Variables;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable.Validation
{
	/// <summary>
	/// Проверка корректности пути параметра
	/// </summary>
	public sealed class MappingParameterPathValidator : ValidationAttribute
	{
		/// <inheritdoc/>
		protected override ValidationResult IsValid(object value, ValidationContext validationContext)
		{
			var path = value.ToString();

			var converterService = (IValidateTextByCodePageService)validationContext.GetService(typeof(IValidateTextByCodePageService)) ?? throw new InvalidOperationException();

			try
			{
				converterService.Validate(path);

				// Order matters: a leading backslash and a double backslash are reported with
				// their own messages before the whitespace check, which would also match them. An
				// empty path passes all three checks.
				if (StartsWithBackslash(path))
				{
					return new ValidationResult(Resources.VariableTable_ParameterPathCanNotStartWithBackslash);
				}
				else if (ContainsBackslash(path))
				{
					return new ValidationResult(Resources.VariableTable_ParameterPathCanNotContainTwoBackslashInRow);
				}
				else if (ContainsCatalogNameWhitespaceOnly(path))
				{
					return new ValidationResult(Resources.VariableTable_ParameterPathCanNotBeEmptyString);
				}
				else
				{
					return ValidationResult.Success;
				}
			}
			catch (FormatException ex)
			{
				return new ValidationResult(ex.Message);
			}
		}

		private static bool StartsWithBackslash(string path)
		{
			return path.StartsWith("\\");
		}

		private static bool ContainsBackslash(string path)
		{
			return path.Contains("\\\\");
		}

		/// <summary>
		/// Detects folder names made only of spaces: a non-empty all-whitespace path, or, once
		/// spaces are removed, a double backslash ("a\ \b" becomes "a\\b"), a leading backslash ("
		/// \a"), or a trailing backslash that was followed by spaces in the original ("a\ ").
		/// </summary>
		private static bool ContainsCatalogNameWhitespaceOnly(string path)
		{
			var pathWithoutWhitespaces = path.Replace(" ", string.Empty);

			return path.Length > 0 && string.IsNullOrWhiteSpace(path)
				|| pathWithoutWhitespaces.Contains("\\\\")
				|| pathWithoutWhitespaces.StartsWith("\\")
				|| (pathWithoutWhitespaces.EndsWith("\\") && !path.EndsWith("\\"));
		}
	}
}
