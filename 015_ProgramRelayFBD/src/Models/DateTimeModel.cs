using System;
using System.Collections.Generic;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.TransportLevel;
using ProgramRelayFBD.DomainLayer.SchemeModels;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Helper;
using Properties = ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.Models
{
    /// <summary>
    /// Модель отвечающая за представление времени регулятора.
    /// </summary>
    [Serializable]
    public sealed class DateTimeModel : IModelInfo
    {
        /// <summary>
        /// Имя свойства хранящего значение даты-время.
        /// </summary>
        private const string PropertyDateTimeName = "DateTime";

        /// <summary>
        /// Была ли модель модифицирована в редакторе.
        /// </summary>
        private bool _isModified;

        /// <summary>
        /// Фабрика для <see cref="DeviceDateTimePresenter"/>.
        /// </summary>
        [NonSerialized]
        private INodeContainerFactory _nodeContainerFactory;

        private DateTime _dateTime;
        private float _correction;
        private bool _checkSynchronize;

        /// <summary>
        /// Преобразователь значения времени в произвольный формат.
        /// </summary>
        [NonSerialized]
        private List<ParameterValueBaseConverter> _parameterValueConverters;

        /// <summary>
        /// Дата и время
        /// </summary>
        public DateTime DateTime
        {
            get => _dateTime;
            set
            {
                // Only a real change marks the model as modified.
                if (_dateTime != value)
                {
                    _isModified = true;
                }

                _dateTime = value;
            }
        }

        /// <summary>
        ///     Поправка к сигналу синхронизации.
        /// </summary>
        public float Correction
        {
            get => _correction;
            set
            {
                _correction = value;
                // Any assignment marks the model as modified, even with the same value.
                _isModified = true;
            }
        }

        #region Реализация IModelInfo

        /// <summary>
        /// Была ли модель модифицирована в редакторе.
        /// </summary>
        public bool IsModified
        {
            get => _isModified;
            set => _isModified = value;
        }

        /// <summary>
        /// Родительская модель, либо null, если модель не имеет детей.
        /// </summary>
        public IModelInfo ParentModelInfo => null;

        /// <summary>
        /// Провайдер конвертеров для сериализации/десериализации параметров.
        /// </summary>
        public IEnumerable<ParameterValueBaseConverter> ParameterValueConverters => _parameterValueConverters;

        /// <summary>
        /// Фабрика для создания контейнера.
        /// </summary>
        public INodeContainerFactory NodeContainerFactory
        {
            get => _nodeContainerFactory;
            set
            {
                // The factory can be set only once, and never to null.
                if(_nodeContainerFactory != null)
                    throw new InvalidOperationException();

                _nodeContainerFactory = value ?? throw new ArgumentNullException(nameof(value));
            }
        }

        #endregion

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="device">Интерфейс устройства.</param>
        public DateTimeModel(Device device)
        {
            // The default clock value is 1 January 2000.
            _dateTime = new DateTime(2000, 1, 1);

            _nodeContainerFactory = new DeviceDateTimePresenterFactory(device);
        }

        /// <summary>
        /// Создает модель по снимку.
        /// </summary>
        /// <param name="snapshot">Снимок даты-времени.</param>
        /// <param name="nodeContainerFactory">Фабрика контейнера.</param>
        public DateTimeModel(DateTimeModelSnapshot snapshot, INodeContainerFactory nodeContainerFactory)
        {
            _dateTime = snapshot.DateTime;
            _correction = snapshot.Correction;
            // Restoring from a snapshot leaves the modified flag false.
            _nodeContainerFactory = nodeContainerFactory;
        }

        /// <summary>
        /// Создает снимок данной модели.
        /// </summary>
        /// <returns>Экземпляр снимка <see cref="DateTimeModelSnapshot"/>.</returns>
        public DateTimeModelSnapshot CreateSnapshot()
        {
            return new DateTimeModelSnapshot(_dateTime, _correction);
        }

        /// <summary>
        /// Создает контейнер.
        /// </summary>
        /// <param name="host">Интерфейс взаимодействия с внешней кодовой базой.</param>
        /// <returns>Контейнер.</returns>
        public INodeContainer CreateNodeContainer(IModuleHost host)
        {
            return _nodeContainerFactory.CreateNodeContainer(this, host);
        }

        /// <summary>
        /// Получает список детей.
        /// </summary>
        /// <returns>Интерфейсный список детей <see cref="IModelInfo" />.</returns>
        public IList<IModelInfo> GetModelChildren()
        {
            return new List<IModelInfo>();
        }

        /// <summary>
        /// Возвращает измененные конфигурационные параметры.
        /// </summary>
        /// <param name="parameterFactory">Фабрика параметров устройства.</param>
        /// <returns>Список измененых конфигурационных параметров.</returns>
        public IEnumerable<IParameter> GetDeviceParameters(IDeviceParameterFactory parameterFactory)
        {
            // Converters are rebuilt on each call, so only those for the latest parameter stay.
            if (_parameterValueConverters == null)
            {
                _parameterValueConverters = new List<ParameterValueBaseConverter>();
            }
            else
            {
                _parameterValueConverters.Clear();
            }

            // One RTC parameter with index -1; its converter reads and writes the DateTime
            // property by name.
            IParameter parameter = parameterFactory.Create("RTC", typeof(TypeRealTime), -1, Properties.Resources.String638, true);
            _parameterValueConverters.Add(new DeviceDateTimeConverter(parameter, this, PropertyDateTimeName));

            yield return parameter;
        }
    }
}
