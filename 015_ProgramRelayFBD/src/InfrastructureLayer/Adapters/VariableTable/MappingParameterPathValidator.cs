namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable;

using ApplicationLayer.Services;
using System;
using System.ComponentModel.DataAnnotations;

using Properties;

/// <summary>
/// Представляет класс, задающий правила для проверки строки параметра.
/// </summary>
public sealed class MappingParameterPathValidator : ValidationAttribute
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
        // A null value throws here before any check runs.
        string text = value.ToString();
        IValidateTextByCodePageService validateTextByCodePage = (IValidateTextByCodePageService)validationContext.GetService(
            typeof(IValidateTextByCodePageService)) ?? throw new InvalidOperationException();

        try
        {
            // Checks the code page first, so text with unsupported characters reports that error
            // before any path rule.
            validateTextByCodePage.Validate(text);
        }
        catch (FormatException ex)
        {
            return new ValidationResult(ex.Message);
        }

        // The checks run in this order and stop at the first failure, so "\a" reports the leading
        // backslash rather than any later problem.
        if (!StartsWithBackslash(text))
        {
            if (!ContainsBackslash(text))
            {
                if (!ContainsCatalogNameWhitespaceOnly(text))
                {
                    return ValidationResult.Success;
                }

                return new ValidationResult(Resources.VariableTable_ParameterPathCanNotBeEmptyString);
            }

            // Example: "a\\b" is rejected for its doubled backslash.
            return new ValidationResult(Resources.VariableTable_ParameterPathCanNotContainTwoBackslashInRow);
        }

        return new ValidationResult(Resources.VariableTable_ParameterPathCanNotStartWithBackslash);
    }

    private static bool StartsWithBackslash(string path)
    {
        return path.StartsWith("\\");
    }

    private static bool ContainsBackslash(string path)
    {
        // Searches for two backslashes in a row, not a single one.
        return path.Contains("\\\\");
    }

    private static bool ContainsCatalogNameWhitespaceOnly(string path)
    {
        // Removing spaces shows folder names made only of spaces. For example, "a\ \b" becomes
        // "a\\b" and is rejected as an empty name, as is "\ " once stripped to "\".
        string catalogWhitespaceRemoved = path.Replace(" ", string.Empty);

        // A non-empty string of only whitespace fails; an empty string passes.
        return (path.Length > 0 && string.IsNullOrWhiteSpace(path)) ||
            catalogWhitespaceRemoved.Contains(@"\\") ||
            catalogWhitespaceRemoved.StartsWith(@"\") ||
            (catalogWhitespaceRemoved.EndsWith(@"\") && !path.EndsWith(@"\"));
    }
    #endregion
}
