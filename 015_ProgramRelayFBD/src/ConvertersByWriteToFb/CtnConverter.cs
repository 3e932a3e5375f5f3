using System;
using System.Collections.Generic;
using ProgramRelayFBD.Properties;
using System.Globalization;

namespace ProgramRelayFBD.ConvertersByWriteToFb
{
    /// <summary>
    /// Конвертер из объекта <see cref="BaseBlockWriteToFb" /><see cref="ElementCounterCTN" /> в объект
    /// <see cref="ElementCounterCTN" />.
    /// </summary>
    internal sealed class CtnConverter : BaseCreatorConverter
    {
        /// <summary>
        /// Получает словарь имен и их индексов для входов содержащихся в <see cref="BaseBlockWriteToFb" />
        /// </summary>
        /// <param name="culture">Культура почти полностью для поиска имен переменных в ресурсах проекта (<see cref="Resources" />).</param>
        /// <returns>
        /// Словарь имен и их индексов для входов содержащихся в <see cref="BaseBlockWriteToFb" />
        /// </returns>
        internal override Dictionary<string, int> GetListNameVariable(CultureInfo culture)
        {
            var listNameVariable = new Dictionary<string, int>();

            // This counter's write input has the same resource name as in CtConverter.
            string value = resources.GetString("String74", culture);
            if (string.IsNullOrEmpty(value))
            {
                // A missing or empty name stops the build instead of mapping an empty key.
                throw new InvalidOperationException();
            }
            // Unlike the other blocks, this input is at index 3, not 0.
            listNameVariable[value] = 3;

            return listNameVariable;
        }
    }
}
