using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

/// <summary>
/// Служба для нахождения значения ноды с заданным индексом
/// </summary>
public interface IFindNodeValueService
{
    /// <summary>
    /// Найти
    /// </summary>
    /// <param name="index">Индекс ноды</param>
    /// <param name="containerDescriptor">Дескриптор контейнера</param>
    /// <returns>Значение ноды</returns>
    string FindByNodeIndex(int index, ContainerDescriptor containerDescriptor);
}
