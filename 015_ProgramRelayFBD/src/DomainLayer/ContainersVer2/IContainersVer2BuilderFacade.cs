using Jalmenex.General.Interfaces;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;
/// <summary>
/// Построитель контейнеров
/// </summary>
public interface IContainersVer2BuilderFacade:IBuilderFacade
{
    /// <summary>
    /// Построить визуализацию
    /// </summary>
    /// <param name="programBuilder">Построитель программы</param>
    /// <param name="logicContainerDescriptor">Контейнер для построения</param>
    Task BuildVisualizationAsync(
        IProgramBuilder programBuilder,
        ContainerDescriptor logicContainerDescriptor);
}
