namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable;

using ApplicationLayer.Services;
using System;
using System.ComponentModel.DataAnnotations;

/// <summary>
/// Представляет класс, задающий правила для проверки значения элемента перечисления параметра.
/// </summary>
public sealed class MappingParameterEnumValueValidator : ValidationAttribute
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
        // Needs a validation context whose provider supplies the code page service; otherwise the
        // check throws rather than passing.
        var validateTextByCodePage = (IValidateTextByCodePageService)validationContext.GetService(
            typeof(IValidateTextByCodePageService)) ?? throw new InvalidOperationException();

        try
        {
            // Only FormatException becomes a user message; any other exception from the service
            // passes through. A null value throws here.
            validateTextByCodePage.Validate(value.ToString());
            return ValidationResult.Success;
        }
        catch (FormatException ex)
        {
            // The exception message is shown to the user as the validation error.
            return new(ex.Message);
        }
    }
    #endregion
}
