namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

/// <summary>
/// Репозиторий пакетов версий системных программ
/// </summary>
public interface IUtilitiesPacketRepository
{
    /// <summary>
    /// Распаковать файлы системных программ из пакетов
    /// </summary>
    /// <param name="utilsPacketVersion">Версия пакета</param>
    /// <param name="path">Путь для распаковки</param>
    void Unpack(string utilsPacketVersion, string path);
}
