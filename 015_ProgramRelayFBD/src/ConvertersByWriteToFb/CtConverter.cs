using System;
using System.Collections.Generic;
using System.Globalization;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ConvertersByWriteToFb
{
    /// <summary>
    /// Конвертер из объекта <see cref="BaseBlockWriteToFb" /><see cref="ElementCounterCT" /> в объект
    /// <see cref="ElementCounterCT" />.
    /// </summary>
    internal sealed class CtConverter : BaseCreatorConverter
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

            // This counter's write input has the same resource name as in CtnConverter.
            string value = resources.GetString("String74", culture);
            if (string.IsNullOrEmpty(value))
            {
                // A missing or empty name stops the build instead of mapping an empty key.
                throw new InvalidOperationException();
            }
            // Here the input is at index 0, unlike the related counter.
            listNameVariable[value] = 0;

            return listNameVariable;
        }
    }
}
