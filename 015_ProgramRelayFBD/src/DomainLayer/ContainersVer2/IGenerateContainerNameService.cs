namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

/// <summary>
/// Служба для генерации имени контейнера пользовательского модуля по идентификатору модуля и изначальному имени контейнера
/// </summary>
public interface IGenerateContainerNameService
{
    /// <summary>
    /// Сгенерировать по идентификатору модуля и изначальному имени контейнера
    /// </summary>
    /// <param name="modelId">Идентификатор модуля</param>
    /// <param name="containerName">Изначальное имя контейнера</param>
    /// <returns>Имя контейнера</returns>
    string GenerateByDeviceInstanceUId(Guid modelId, string containerName);
}
