using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using ProgramRelayFBD.InfrastructureLayer.Details;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Properties;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.ApplicationLayer.Series200
{
    /// <summary> FirmwareDeviceLoader </summary>
    public sealed class FirmwareDeviceLoader : IDeviceLoader
    {
        /// <summary>
        /// Loader for firmware images: it has no configuration parameters and writes only the frame
        /// stream.
        /// </summary>
        private readonly IProjectSettingsFacade _formPresenter;
        private readonly string _version;

        internal FirmwareDeviceLoader(string version, IProjectSettingsFacade formPresenter)
        {
            _formPresenter = formPresenter;
            _version = version;
        }

        /// <summary> Загрузка параметров конфигурации в устройство, включая параметр защиты проекта </summary>
        /// <param name="valueProgress">Значение прогресса</param>
        /// <param name="deviceCommunication">Средство связи с устройством</param>
        /// <param name="cancellationToken">Токен отмены загрузки</param>
        public void WriteConfiguration(ref int valueProgress, IDeviceCommunication deviceCommunication,
            CancellationToken cancellationToken)
        {
            // nothing
        }

        /// <summary> Загрузка параметров конфигурации в устройство, без учета параметра защиты проекта </summary>
        /// <param name="valueProgress">Значение прогресса</param>
        /// <param name="deviceCommunication">Средство связи с устройством</param>
        /// <param name="cancellationToken">Токен отмены загрузки</param>
        public void WriteConfigurationWithoutProtectionParameter(ref int valueProgress,
            IDeviceCommunication deviceCommunication, CancellationToken cancellationToken)
        {
            // nothing
        }

        /// <summary> Возвращает количество параметров конфигурации </summary>
        /// <returns>Количество параметров конфигурации</returns>
        public int GetConfigurationParametersCount()
        {
            // Zero parameters keep the progress maximum at 101 in ProgrammingDeviceController.
            return 0;
        }

        /// <summary> Возвращает параметры конфигурации </summary>
        /// <returns>Параметры конфигурации</returns>
        public IEnumerable<IParameter> GetConfigurationParameters()
        {
            yield break;
        }

        /// <summary>
        /// Устанавливает максимальное значение прогресса операции загрузки (таргет может не поддерживать такую функцию).
        /// </summary>
        /// <param name="value">Ко-во "тактов" загрузки</param>
        public void SetProgressMaxValue(int value)
        {}

        /// <param name="value"> Текущий такт загрузки </param>
        /// <param name="message"> Текст, пояснябщий суть этапа</param>
        public void SetProgressValue(int value, string message)
        {}

        /// <summary>
        /// Callers that need marquee progress must not use this loader.
        /// </summary>
        public void StartMarqueeProgress()
        {
            throw new NotSupportedException();
        }

        public void WriteStreamToDevice(Stream framesStream, IDeviceCommunication deviceCommunication)
        {
            // The dialog title is a resource string followed by the firmware version.
            var form = new FirmwareForm
            {
                Text = Resources.String248 + " " + _version,
                Content = Resources.FirmwareUpdateMessageOldDevices
            };

            // The presenter does the actual transfer of the frames to the device.
            _formPresenter.StoreToDevice(new ProgrammingPresenter(form, this, deviceCommunication, framesStream));
        }
    }
}
