using System;
using System.Collections.Generic;
using System.Globalization;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ConvertersByWriteToFb
{
    /// <summary>
    /// Конвертер из объекта <see cref="BaseBlockWriteToFb" /><see cref="ElementBLINK" /> в объект
    /// <see cref="ElementBLINK" />.
    /// </summary>
    internal sealed class BlinkConverter : BaseCreatorConverter
    {
        /// <summary>
        /// Получает словарь имен и их индексов для входов содержащихся в <see cref="BaseBlockWriteToFb" />.
        /// </summary>
        /// <param name="culture">Культура почти полностью для поиска имен переменных в ресурсах проекта (<see cref="Resources" />).</param>
        /// <returns>
        /// Словарь имен и их индексов для входов содержащихся в <see cref="BaseBlockWriteToFb" />
        /// </returns>
        internal override Dictionary<string, int> GetListNameVariable(CultureInfo culture)
        {
            var listNameVariable = new Dictionary<string, int>();

            // Blink has two write inputs, each looked up per culture.
            string value = resources.GetString("String78", culture);
            if (string.IsNullOrEmpty(value))
            {
                // A missing or empty name stops the build instead of mapping an empty key.
                throw new InvalidOperationException();
            }
            // First write input is at index 0.
            listNameVariable[value] = 0;

            value = resources.GetString("String79", culture);
            if (string.IsNullOrEmpty(value))
            {
                throw new InvalidOperationException();
            }
            // Second write input is at index 1; if both names are equal, the second entry
            // overwrites the first.
            listNameVariable[value] = 1;

            return listNameVariable;
        }
    }
}
