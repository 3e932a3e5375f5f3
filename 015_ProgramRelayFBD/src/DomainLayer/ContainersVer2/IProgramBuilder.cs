using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;
/// <summary>
/// Построитель контейнеров
/// </summary>
public interface IProgramBuilder
{
    /// <summary>
    /// Построить все связи логического контейнера
    /// </summary>
    /// <param name="repository">Репозиторий</param>
    /// <param name="logicContainerDescriptor">Логический контейнер</param>
    void BuildAllLogicContainerLinks(
        LogicContainerLinksRepository repository,
        ContainerDescriptor logicContainerDescriptor);
    

    /// <summary>
    /// Построитель контейнеров
    /// </summary>
    /// <param name="program">Программа</param>
    /// <param name="compiler">Компилятор</param>
    /// <param name="logicContainerDescriptor">Контейнер</param>
    void BuildLogicContainerDescriptorAsync(
        ProgramCode program,
        ContainersVer2Compiler compiler,
        ContainerDescriptor logicContainerDescriptor,
        IParameterDescriptorRepository parameterDescriptorRepo);

    /// <summary>
    /// Построить все связи логического контейнера по переменным
    /// </summary>
    void BuildLogicContainerLinksByVariables(ProgramCode program);

    /// <summary>
    /// Построить связи логического контейнера по переменным - входам и выходам
    /// </summary>
    void BuildLogicContainerLinksByInputOutput(ContainerDescriptor logicContainerDescriptor);
    
    /// <summary>
    /// Saves the linker description items after the links have been built.
    /// </summary>
    Task SaveLinkerDescriptionItems();

    /// <summary>
    /// Updates the link nodes through the given service for each device family.
    /// </summary>
    void UpdateLinksNode(
        IUpdateLinkNodesService updateLinkNodesService,
        IEnumerable<ContainersVer2System> deviceFamilies);
}
