using System.Globalization;

/// <summary>
/// Конвертер строк в числа с плавающей точкой
/// </summary>
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Converters
{
    /// <summary>
    /// Converts between floats and text; parsing reports failure instead of throwing.
    /// </summary>
    interface IFloatStringConverter
    {
        /// <summary>
        /// Пробует распознать строку как значение
        /// </summary>
        bool TryConvertFromString(string value, out float result);

        /// <summary>
        /// Преобразует значение в строку
        /// </summary>
        string ConvertToString(float value, CultureInfo culture);
    }
}
