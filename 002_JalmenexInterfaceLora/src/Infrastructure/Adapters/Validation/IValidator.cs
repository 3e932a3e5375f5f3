/*
 * Validates one value; the contravariant T lets a validator for a base type serve derived types.
 */
using Jalmenex.ExternalInterfaces;

namespace Jalmenex.InterfaceLora.Infrastructure.Adapters.Validation
{
    internal interface IValidator<in T>
    {
        ValidationResult Validate(T value);
    }
}
