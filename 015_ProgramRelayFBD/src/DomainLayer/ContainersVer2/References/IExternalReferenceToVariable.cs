using Jalmenex.DeviceContainersVer2.ValueObjects;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using Nevron.Diagram;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.References;

/// <summary>
/// Ссылка на идентификатор переменной
/// </summary>
public interface IExternalReferenceToVariable
{
    /// <summary>
    /// Действие с переменной по ссылке
    /// </summary>
    ReferenceAction ReferenceAction { get; }

    /// <summary>
    /// Получить точку компоновщика
    /// </summary>
    /// <param name="findNodeIndexService">Служба поиска индекса ноды</param>
    /// <param name="containerRepository">Репозиторий контейнеров</param>
    /// <returns>Точка компоновщика</returns>
    LinkPoint GetLinkPoint(IFindNodeIndexService findNodeIndexService, IContainerRepository containerRepository);
}
