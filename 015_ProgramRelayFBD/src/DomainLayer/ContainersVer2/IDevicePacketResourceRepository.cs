namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
    /// <summary>
    /// Репозиторий ресурсов пакета обновления устройства.
    /// </summary>
    public interface IDevicePacketResourceRepository : IExtractDeviceResourcesService
    {
        /// <summary>
        /// Загрузить изображение устройства из пакета
        /// </summary>
        /// <param name="imageName">Имя файла изображения в пакете</param>
        System.Drawing.Bitmap LoadDeviceImage(string imageName);
    }
}
