using Jalmenex.DeviceContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.DeviceSettings;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Linker;
using System;
using System.Collections.Generic;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
    /// <summary>
    /// Репозиторий моделей, содержащих изменения контейнеров с устройств
    /// </summary>
    public interface IContainerChangeModelRepository
    {
        /// <summary>
        /// Сохраняет модели для указанного устройства
        /// </summary>
        /// <param name="models">Модели</param>
        /// <param name="deviceInstanceUId">Идентификатор экземпляра устройства</param>
        void Store(IEnumerable<IContainerModel> models, Guid deviceInstanceUId);

        /// <summary>
        /// Возвращает все модели для устройства
        /// </summary>
        /// <param name="deviceInstanceUId">Идентификатор экземпляра устройства</param>
        /// <returns>Модели</returns>
        IEnumerable<IContainerModel> LoadAllByDeviceInstanceId(Guid deviceInstanceUId);

        /// <summary>
        /// Возвращает модель для устройства по имени контейнера
        /// </summary>
        /// <param name="containerName">Имя контейнера</param>
        /// <param name="deviceInstanceUId">Идентификатор экземпляра устройства</param>
        /// <returns>Модель</returns>
        IContainerModel LoadByContainerName(string containerName, Guid deviceInstanceUId);

        /// <summary>
        /// Сохраняет модель с изменениями линкера
        /// </summary>
        /// <param name="linkerChangesModel">Список изменений в линкере условий</param>
        /// <param name="deviceInstanceUId">Идентификатор экземпляра устройства</param>
        void StoreLinkerChange(LinkerChange linkerChangesModel, Guid deviceInstanceUId);

        /// <summary>
        /// Возвращает все модели с изменениями линкера
        /// </summary>
        /// <returns>Список изменений в линкере условий</returns>
        IEnumerable<LinkerChange> LoadLinkerChangesFromAllDevices();

        /// <summary>
        /// Сохраняет модель с резервными копиями контейнеров
        /// </summary>
        /// <param name="models">Модель содержит:
        /// идентификатор экземпляра устройства, имя контейнера, тип контейнера, данные контейнера в hex
        /// </param>
        public void StoreRollingBackContainerModel(RollingBackContainerModel models);

        /// <summary>
        /// Удаляет модель с резервными копиями контейнеров
        /// </summary>
        /// <param name="deviceInstanceUid">Id экземпляра устройства</param>
        /// <param name="containerName">Имя контейнера</param>
        void RemoveRollingBackContainerModel(Guid deviceInstanceUid, string containerName);

    }
}
