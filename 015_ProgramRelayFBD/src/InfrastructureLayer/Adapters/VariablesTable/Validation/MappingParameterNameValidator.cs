/*
 * Checks a parameter name by passing its text to the IValidateTextByCodePageService from the
 * validation context. A FormatException from the service becomes a failed result with the
 * exception message, and otherwise the name is accepted.
 */
using System;
using System.ComponentModel.DataAnnotations;
using ProgramRelayFBD.ApplicationLayer.Services;
using ProgramRelayFBD.ApplicationLayer.Services.Settings;
using ProgramRelayFBD.ApplicationLayer.Services.Settings.Storage;
using ProgramRelayFBD.ApplicationLayer.Variables;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Model;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable.Validation
{
	/// <summary>
	/// Проверка корректности имени параметра
	/// </summary>
	public sealed class MappingParameterNameValidator : ValidationAttribute
	{
		/// <inheritdoc/>
		protected override ValidationResult IsValid(object value, ValidationContext validationContext)
		{
			// Without this service in the ValidationContext, an InvalidOperationException is
			// thrown rather than a validation result being returned.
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
