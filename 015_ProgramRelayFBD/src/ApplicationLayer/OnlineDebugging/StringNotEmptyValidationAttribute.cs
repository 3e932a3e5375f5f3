/*
 * Fails validation with a resource message when the value is null or its string form is empty;
 * whitespace-only strings pass.
 */
using System.ComponentModel.DataAnnotations;

namespace ProgramRelayFBD.ApplicationLayer.OnlineDebugging
{
    public sealed class StringNotEmptyValidationAttribute : ValidationAttribute
    {
        protected override ValidationResult IsValid(object value, ValidationContext validationContext) =>
            string.IsNullOrEmpty(value?.ToString())
            ? new ValidationResult(Properties.Resources.ValueCanNotEmpty)
            : ValidationResult.Success;
    }
}
