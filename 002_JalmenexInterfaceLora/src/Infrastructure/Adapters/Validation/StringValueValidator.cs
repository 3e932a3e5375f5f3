/*
 * Rejects null and empty names. Any other string passes, including one that is only whitespace.
 */
using Jalmenex.ExternalInterfaces;
using Jalmenex.InterfaceLora.Properties;

namespace Jalmenex.InterfaceLora.Infrastructure.Adapters.Validation
{
    internal sealed class StringValueValidator : IValidator<string>
    {
        public ValidationResult Validate(string? value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                return ValidationResult.Success;
            }

            return new ValidationResult(Resources.VariableNameCannotBeEmpty);
        }
    }
}
