/*
 * Combines several string-typed or other validators into one. Each validator runs in the order
 * given. The first failure is returned unchanged and the rest are skipped. With no validators, the
 * result is always success.
 */
using Jalmenex.ExternalInterfaces;

namespace Jalmenex.InterfaceLora.Infrastructure.Adapters.Validation
{
    internal sealed class CompositeValidator<T> : IValidator<T>
    {
        private readonly List<IValidator<T>> _validators;

        public CompositeValidator(params IValidator<T>[] validators)
        {
            _validators = new List<IValidator<T>>();
            // Copies the array's elements, so a later change to the caller's array does not affect
            // this validator.
            _validators.AddRange(validators);
        }

        public ValidationResult Validate(T value)
        {
            foreach (var validator in _validators)
            {
                var result = validator.Validate(value);
                if (!result.IsSuccessful)
                {
                    return result;
                }
            }

            return ValidationResult.Success;
        }
    }
}
