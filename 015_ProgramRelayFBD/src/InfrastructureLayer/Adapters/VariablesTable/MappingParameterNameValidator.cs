namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable;

using ApplicationLayer.Services;
using System;
using System.ComponentModel.DataAnnotations;

/// <summary>
/// Представляет класс, задающий правила для проверки имени параметра.
/// </summary>
public sealed class MappingParameterNameValidator : ValidationAttribute
{
    #region Overrides of ValidationAttribute

    /// <summary>
    /// Определяет, является ли указанный объект допустимым в
    /// соответствии с требованиями, установленными текущим атрибутом.
    /// </summary>
    /// <param name="value">Значение проверяемого объекта.</param>
    /// <param name="validationContext">Информация о контексте в
    /// котором выполняется проверка.</param>
    /// <returns>Результат проверки. Если проверка завершилась успешно,
    /// свойство <see cref="ValidationResult.ErrorMessage" /> имеет значение
    /// null. Если проверка завершилась с ошибкой, свойство
    /// <see cref="ValidationResult.ErrorMessage" /> задает сообщение,
    /// предназначенное для отображения пользователю.</returns>
    protected override ValidationResult IsValid(object value, ValidationContext validationContext)
    {
        var validateTextByCodePage = (IValidateTextByCodePageService)validationContext.GetService(
            typeof(IValidateTextByCodePageService)) ?? throw new InvalidOperationException();

        try
        {
            // Only the code page is checked, so an empty name passes; only FormatException turns
            // into a message.
            validateTextByCodePage.Validate(value?.ToString() ?? string.Empty);
            return ValidationResult.Success;
        }
        catch (FormatException ex)
        {
            return new(ex.Message);
        }
    }
    #endregion
}
