/*
 * Loads a project's configuration into a device in a fixed order. It validates every parameter
 * container, writes 0 to plc.l, erases retain memory when the device has it, optionally writes the
 * protection key, writes every configuration parameter and finally writes 1 to plc.l. Progress
 * advances by one per container during validation and by one per parameter while storing, and
 * cancellation is checked before each of those steps. WriteConfiguration lets the device
 * description decide whether the key may be written, while
 * WriteConfigurationWithoutProtectionParameter never writes it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Properties;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.ApplicationLayer.Series200
{
    /// <summary> Конкретная реализация загрузчика проекта</summary>
    public sealed class ProjectDeviceLoader : IDeviceLoader
    {
        private readonly IProgrammingView _programmingView;
        private readonly IProjectSettingsFacade _projectSettingsFacade;
        /// <summary>
        /// A snapshot taken at construction; later changes to the source sequence are not seen.
        /// </summary>
        private readonly List<IConfigurationParameters> _parameterContainers;

        /// <summary> Конструктор</summary>
        public ProjectDeviceLoader(IProgrammingView programmingView, IEnumerable<IConfigurationParameters> parameterContainers, IProjectSettingsFacade projectSettingsFacade)
        {
            // The view and the settings facade are checked immediately; a null container sequence
            // fails at ToList with ArgumentNullException.
            _programmingView = programmingView ?? throw new ArgumentNullException(nameof(programmingView));
            _projectSettingsFacade = projectSettingsFacade ?? throw new ArgumentNullException(nameof(projectSettingsFacade));
            _parameterContainers = parameterContainers.ToList();
        }

        /// <summary> Возвращает количество параметров конфигурации </summary>
        /// <returns>Количество параметров конфигурации</returns>
        public int GetConfigurationParametersCount()
        {
            // Enumerates each container's parameters to count them. The total matches what
            // StoreConfigurationParameters walks, provided the containers return the same
            // parameters each time.
            return _parameterContainers.Sum(item => item.GetConfigurationParameters()
                .Count());
        }

        /// <summary> Возвращает параметры конфигурации </summary>
        /// <returns>Параметры конфигурации</returns>
        public IEnumerable<IParameter> GetConfigurationParameters()
        {
            return _parameterContainers.SelectMany(item => item.GetConfigurationParameters());
        }

        /// <summary>
        /// Устанавливает максимальное значение прогресса операции загрузки (таргет может не поддерживать такую функцию).
        /// </summary>
        /// <param name="value">Ко-во "тактов" загрузки</param>
        public void SetProgressMaxValue(int value)
        {
            _programmingView.SetMaximumProgress(value);
        }

        internal void ValidateConfigurationParameters(ref int valueProgress, IDeviceCommunication deviceCommunication,
            CancellationToken cancellationToken)
        {
            foreach (IConfigurationParameters parameterContainer in _parameterContainers)
            {
                cancellationToken.ThrowIfCancellationRequested();
                // Advances once per container, not per parameter: with 2 containers, a progress
                // value of 10 becomes 12.
                _programmingView.SetProgressValue(++valueProgress, Resources.String462);
                parameterContainer.ValidateParameters(deviceCommunication);
            }
        }

        private void StoreConfigurationParameters(ref int valueProgress, IDeviceCommunication deviceCommunication,
            CancellationToken cancellationToken)
        {
            // Each parameter must be a Parameter; the Cast throws InvalidCastException for any
            // other IParameter implementation.
            foreach (Parameter parameter in _parameterContainers.SelectMany(item => item.GetConfigurationParameters())
                         .Cast<Parameter>())
            {
                cancellationToken.ThrowIfCancellationRequested();
                _programmingView.SetProgressValue(++valueProgress, Resources.String463);
                deviceCommunication.WriteParameter(parameter,
                    string.Format(Resources.String258, parameter.Description, parameter.Name, parameter.Error));
            }
        }
        /// <summary> Загрузка параметров конфигурации в устройство, без учета параметра защиты проекта </summary>
        /// <param name="valueProgress">Значение прогресса</param>
        /// <param name="deviceCommunication">Средство связи с устройством</param>
        /// <param name="cancellationToken">Токен отмены загрузки</param>
        public void WriteConfigurationWithoutProtectionParameter(ref int valueProgress,
            IDeviceCommunication deviceCommunication, CancellationToken cancellationToken)
        {
            Load(ref valueProgress, false, deviceCommunication, cancellationToken);
        }

        private void Load(ref int valueProgress, bool useProtectionParameter, IDeviceCommunication deviceCommunication, CancellationToken cancellationToken)
        {
            // Validation talks to the device before anything is written, so if ValidateParameters
            // throws, plc.l has not yet been changed.
            ValidateConfigurationParameters(ref valueProgress, deviceCommunication, cancellationToken);

            // The same Parameter object is written as 0 here and reused with 1 at the end,
            // enclosing the retain erase, the key and the parameter writes.
            var runParameter = new Parameter("plc.l", typeof(byte));
            runParameter.Value = "0";
            deviceCommunication.WriteParameter(runParameter,
                string.Format(Resources.String266, Resources.String316));

            EraseRetain(deviceCommunication);

            // The key is written only when it was requested and the project has a key file;
            // otherwise this step is skipped without any message.
            if (useProtectionParameter && _projectSettingsFacade.HasProjectProgramKeyFile())
            {
                WriteProtectionParameter(_projectSettingsFacade.GetProgramKeyValueFromFile(), deviceCommunication);
            }

            // With 2 containers holding 3 and 2 parameters, valueProgress rises by 2 during
            // validation and by 5 here, 7 in total.
            StoreConfigurationParameters(ref valueProgress, deviceCommunication, cancellationToken);

            runParameter.Value = "1";
            deviceCommunication.WriteParameter(runParameter, Resources.String267);
        }

        /// <summary> Загрузка параметров конфигурации в устройство, включая параметр защиты проекта </summary>
        /// <param name="valueProgress">Значение прогресса</param>
        /// <param name="deviceCommunication">Средство связи с устройством</param>
        /// <param name="cancellationToken">Токен отмены загрузки</param>
        public void WriteConfiguration(ref int valueProgress, IDeviceCommunication deviceCommunication,
            CancellationToken cancellationToken)
        {
            // CanSetKey from the device description decides whether the protection key step runs.
            Load(ref valueProgress, _projectSettingsFacade.GetDeviceDescription().CanSetKey, deviceCommunication, cancellationToken);
        }

        private void EraseRetain(IDeviceCommunication deviceCommunication)
        {
            // Devices whose architecture lists no Retain storage receive no erase command.
            if (_projectSettingsFacade.GetDeviceDescription().Architecture.StorageDescriptions
                .All(item => item.StorageType != Jalmenex.ProgrammableRelay.StorageType.Retain))
            {
                return;
            }

            var parameter = new Parameter("ret.e", typeof(void), Resources.String287);
            deviceCommunication.WriteParameter(parameter,
                string.Format(Resources.String258, parameter.Description, parameter.Name, parameter.Error));
        }

        internal void WriteProtectionParameter(uint keyValue, IDeviceCommunication deviceCommunication)
        {
            var parameter = new Parameter("EdS", typeof(uint), Resources.KeyParameterDescription);
            // The invariant culture keeps the written digits independent of the user's regional
            // settings.
            parameter.Value = keyValue.ToString(CultureInfo.InvariantCulture);
            deviceCommunication.WriteParameter(parameter,
                string.Format(Resources.String258, parameter.Description, parameter.Name, parameter.Error));
        }

        public void WriteStreamToDevice(Stream framesStream, IDeviceCommunication deviceCommunication)
        {
            // The presenter is given the view, this loader, the device link and the frames stream,
            // and the settings facade carries out the store.
            _projectSettingsFacade.StoreToDevice(new ProgrammingPresenter(_programmingView, this, deviceCommunication, framesStream));
        }
    }
}
