using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.TargetPlatformTransition;

/// <summary>
/// Служба выбора ссылок из модулей расширения
/// </summary>
public interface ISelectReferencesFromDeviceModulesService
{
    /// <summary>
    /// Выбрать ссылки из модулей расширения
    /// </summary>
    /// <returns>Ссылки из модулей расширения</returns>
    IEnumerable<BaseReferenceToVariableDescriptor> SelectReferencesFromDeviceModules();
}
