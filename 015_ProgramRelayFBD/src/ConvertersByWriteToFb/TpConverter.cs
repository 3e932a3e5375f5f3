using System;
using System.Collections.Generic;
using System.Globalization;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ConvertersByWriteToFb
{
    /// <summary>
    /// Конвертер из объекта <see cref="BaseBlockWriteToFb" /><see cref="ElementTimerTP" /> в объект
    /// <see cref="ElementTimerTP" />.
    /// </summary>
    internal sealed class TpConverter : BaseCreatorConverter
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

            // Input names are looked up per culture so they match the block's localized labels.
            string value = resources.GetString("String133", culture);
            if (string.IsNullOrEmpty(value))
            {
                // A missing or empty name stops the build instead of mapping an empty key.
                throw new InvalidOperationException();
            }
            // The single write input of this timer is at index 0.
            listNameVariable[value] = 0;

            return listNameVariable;
        }
    }
}
