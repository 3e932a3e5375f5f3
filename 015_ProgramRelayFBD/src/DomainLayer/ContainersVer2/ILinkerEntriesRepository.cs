using Jalmenex.DeviceContainersVer2.ValueObjects;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;
/// <summary>
/// Репозиторий с информацией о модификаторах кеонтейнера
/// </summary>
public interface ILinkerEntriesRepository
{
    /// <summary>
    /// Returns every modifier that belongs to the named container.
    /// </summary>
    IEnumerable<Modifier> GetModifiersByContainerName(string containerName);
    
    /// <summary>
    /// Returns the modifiers that set default values at the given link point.
    /// </summary>
    IEnumerable<Modifier> GetDefaultValueModifierByLinkPoint(LinkPoint linkPoint);

    /// <summary>
    /// Получить имена всех переменных в заданном контейнере
    /// </summary>
    /// <param name="containerName">Имя контейнера</param>
    /// <returns>Имена всех переменных в заданном контейнере</returns>
    IEnumerable<string> GetVariableNamesByContainerName(string containerName);

    /// <summary>
    /// Получить модификаторы заданного контейнера по индексу узла
    /// </summary>
    /// <param name="containerName">Имя контейнера</param>
    /// <param name="nodeIndex">Индекс узла</param>
    /// <returns>Модификаторы заданного контейнера по индексу узла</returns>
    IEnumerable<Modifier> GetModifiersByContainerNameAndNodeIndex(string containerName, int nodeIndex);

    /// <summary>
    /// Получить модификаторы заданного контейнера по значению узла
    /// </summary>
    /// <param name="containerName">Имя контейнера</param>
    /// <param name="nodeValue">Значение узла</param>
    /// <returns>Модификаторы заданного контейнера по значению узла</returns>
    IEnumerable<Modifier> GetModifiersByContainerNameAndNodeValue(string containerName, string nodeValue);
}
