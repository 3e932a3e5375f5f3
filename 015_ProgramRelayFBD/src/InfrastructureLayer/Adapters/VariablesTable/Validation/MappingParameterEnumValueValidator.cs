/*
 * Checks an enumeration value name by passing its text to the IValidateTextByCodePageService taken
 * from the validation context. A FormatException from that service becomes a failed result
 * carrying the exception message, and a call that returns normally means success.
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
	/// Проверка корректности имени перечислимого значения
	/// </summary>
	public sealed class MappingParameterEnumValueValidator : ValidationAttribute
	{
		/// <inheritdoc/>
		protected override ValidationResult IsValid(object value, ValidationContext validationContext)
		{
			// The service must be registered with the ValidationContext; if GetService returns
			// null, an InvalidOperationException is thrown instead of a validation result.
			var converterService = (IValidateTextByCodePageService)validationContext.GetService(typeof(IValidateTextByCodePageService)) ?? throw new InvalidOperationException();

			try
			{
				converterService.Validate(value.ToString());
				return ValidationResult.Success;
			}
			catch (FormatException ex)
			{
				return new ValidationResult(ex.Message);
			}
		}
	}
}
