using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Validation;

/// <summary>
/// Объект проверяющий значения
/// </summary>
public interface IValueValidator
{
    /// <summary>
    /// Проверяет входящее значение
    /// </summary>
    public ValidationResult Validate(string value);
}
