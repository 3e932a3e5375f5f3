using ProgramRelayFBD.DomainLayer.ContainersVer2.References;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.TargetPlatformTransition;

/// <summary>
/// Служба выбора ссылок на отсутствующие параметры и скрытые параметры для проведения компиляции
/// </summary>
public interface ISelectReferencesToDeleteService
{
    /// <summary>
    /// Выбрать все ссылки на отсутствующие параметры и скрытые параметры для проведения компиляции
    /// </summary>
    /// <returns>Коллекция ссылок на отсутствующие параметры и скрытые параметры для проведения компиляции</returns>
    IEnumerable<VariableReferenceFromContainer> SelectReferenceToMissedOrHiddenParameters();
}
