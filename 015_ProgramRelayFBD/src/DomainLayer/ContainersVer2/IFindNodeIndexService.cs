using Jalmenex.DeviceContainersVer2;
using Jalmenex.DeviceContainersVer2.Entities;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

/// <summary>
/// Служба для поиска индекса ноды с заданным значением
/// </summary>
public interface IFindNodeIndexService
{
    /// <summary>
    /// Найти
    /// </summary>
    /// <param name="parameterId">Идентификатор параметра</param>
    /// <param name="containerDescriptor">Дескриптор контейнера</param>
    /// <returns>Номер ноды</returns>
    int FindByParameterId(string parameterId, ContainerDescriptor containerDescriptor);

    /// <summary>
    /// Найти
    /// </summary>
    /// <param name="variable">Переменная, для которой осуществляем поиск</param>
    /// <param name="containerDescriptor">Дескриптор контейнера</param>
    /// <returns>Номер ноды</returns>
    int FindByVariable(BaseVariable variable, ContainerDescriptor containerDescriptor);

    /// <summary>
    /// Найти
    /// </summary>
    /// <param name="location">Расположение в описании, для которого осуществляем поиск</param>
    /// <param name="containerDescriptor">Дескриптор контейнера</param>
    /// <returns>Номер ноды</returns>
    int FindByVariableLocation(VariableLocation location, ContainerDescriptor containerDescriptor);

    /// <summary>
    /// Найти
    /// </summary>
    /// <param name="descriptor">Дескриптор, для которого осуществляем поиск</param>
    /// <param name="containerDescriptor">Дескриптор контейнера</param>
    /// <returns>Номер ноды</returns>
    int FindByDescriptor(DescriptionItem descriptor, ContainerDescriptor containerDescriptor);
}
