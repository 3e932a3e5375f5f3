using Jalmenex.DeviceContainersVer2;
using Jalmenex.DeviceContainersVer2.Entities;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Services;
/// <summary>
/// Служба для поиска параметра
/// </summary>
public interface IFindParameterPropertyService
{
    /// <summary>
    /// Найти
    /// </summary>
    /// <param name="descriptorSection">Секция дескриптора, для которой осуществляется поиск</param>
    /// <param name="containerDescriptor">Дескриптор контейнера</param>
    /// <returns>Секция</returns>
    PropertySection FindByDescriptorSection(DescriptorSection descriptorSection, ContainerDescriptor containerDescriptor);

    /// <summary>
    /// Секция свойств параметра по его идентификатору; null, если у параметра ее нет.
    /// </summary>
    PropertySection FindPropertyByParameterId(int parameterUniqueId, ContainerDescriptor containerDescriptor);

    /// <summary>
    /// Найти
    /// </summary>
    /// <param name="isInput">Признак вход или нет</param>
    /// <param name="typeName">Название типа</param>
    /// <param name="typeSize">Размер типа</param>
    /// <param name="propertyNodes">Коллекция нодов, в которых осуществляется поиск</param>
    /// <returns>Нод</returns>
    DescriptionItem FindBy(bool isInput, string typeName, int typeSize, IEnumerable<DescriptionItem> propertyNodes);
}
