namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

/// <summary>
/// Служба для извлечения ресурсов устройства во временную папку
/// </summary>
public interface IExtractDeviceResourcesService
{
    /// <summary>
    /// Извлечь все ресурсы
    /// </summary>
    /// <param name="path">Целевой путь</param>
    void ExtractAllResourcesTo(string path);

    /// <summary>
    /// Извлечь только файлы прошивок
    /// </summary>
    /// <param name="path">Целевой путь</param>
    void ExtractFirmwareFilesTo(string path);
}
