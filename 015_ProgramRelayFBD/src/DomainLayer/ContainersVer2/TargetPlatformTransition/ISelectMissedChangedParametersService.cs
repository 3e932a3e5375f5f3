using ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.TargetPlatformTransition;

/// <summary>
/// Служба выбора отсутствующих параметров в новой платформе
/// </summary>
public interface ISelectMissedChangedParametersService
{
    /// <summary>
    /// Выбрать изменённые параметры, которых нет в новой платформе
    /// </summary>
    /// <returns>Коллекция изменённых параметров, которых нет в новой платформе</returns>
    IEnumerable<ChangedParameterFromContainer> SelectMissedParameters();
}
