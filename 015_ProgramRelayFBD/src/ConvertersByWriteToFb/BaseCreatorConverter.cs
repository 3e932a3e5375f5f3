using System;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using ProgramRelayFBD.Elements.DynamicElements;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ConvertersByWriteToFb
{
    /// <summary>
    /// Базовый фабричный класс по созданию конвертеров из объекта <see cref="BaseDynamicElement" /> в объект <see cref="BaseBlockWriteToFb" />.
    /// </summary>
    internal abstract class BaseCreatorConverter
    {
        /// <summary>
        /// Ресурсы проекта
        /// </summary>
        protected static ResourceManager resources = new ResourceManager(typeof(Resources));


        /// <summary>
        /// Инициализурует список конвертеров.
        /// </summary>
        /// <returns>Конвертеры обернутые в словарь</returns>
        private static Dictionary<Type, BaseCreatorConverter> InitializeConverters()
        {
            // Maps each timer, counter and blink element type to the converter that lists its
            // write inputs; an element type missing here has no converter.
            return new Dictionary<Type, BaseCreatorConverter>
            {
                [typeof(ElementTimerTON)] = new TonConverter(),
                [typeof(ElementTimerTOF)] = new TofConverter(),
                [typeof(ElementTimerTP)] = new TpConverter(),
                [typeof(ElementCounterCTN)] = new CtnConverter(),
                [typeof(ElementCounterCT)] = new CtConverter(),
                [typeof(ElementBLINK)] = new BlinkConverter()
            };
        }

        /// <summary>
        /// Список конвертеров <see cref="Type" /> в <see cref="BaseCreatorConverter" />
        /// </summary>
        private static Dictionary<Type, BaseCreatorConverter> converters=InitializeConverters();

        /// <summary>
        /// Список конвертеров <see cref="Type" /> в <see cref="BaseCreatorConverter" />
        /// </summary>
        internal static Dictionary<Type, BaseCreatorConverter> Converters => converters;

        /// <summary>
        /// Создает конвертер для объекта <see cref="BaseBlockWriteToFb" />.
        /// </summary>
        /// <param name="typeCreator">Тип создателя.</param>
        internal static BaseCreatorConverter Create(Type typeCreator)
        {
            // The type must derive from BaseCreatorConverter and have a public parameterless
            // constructor, or creation or the cast fails.
            return (BaseCreatorConverter)Activator.CreateInstance(typeCreator);
        }

        /// <summary>
        /// Получает словарь имен и их индексов для входов содержащихся в <see cref="BaseBlockWriteToFb" />
        /// </summary>
        /// <param name="culture">Культура почти полностью для поиска имен переменных в ресурсах проекта (<see cref="Resources" />).</param>
        /// <returns>
        /// Словарь имен и их индексов для входов содержащихся в <see cref="BaseBlockWriteToFb" />
        /// </returns>
        internal abstract Dictionary<string, int> GetListNameVariable(CultureInfo culture);
    }
}
