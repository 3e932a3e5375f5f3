using System.Collections.Generic;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.TargetPlatformTransition;

/// <summary>
/// Представляет интерфейс, осуществлеющий выбор ссылок на соответствующие переменные из реестров 
/// в чтение, запись, модбас-дискретные и модбас-регистровые выбранных удаленных устройств. 
/// </summary>
public interface ISelectReferencesFromRemoteDevicesService
{
    /// <summary>
    /// Осуществляет выбор ссылок на соответствующие переменные из реестров 
    /// в чтение, запись, модбас-дискретные и модбас-регистровые выбранных удаленных устройств.
    /// </summary>
    /// <param name="devices">Выбранные устройства в переходе на целевую платформу.</param>
    /// <returns>Выбранный набор ссылок на переменные.</returns>
    IEnumerable<BaseReferenceToVariableDescriptor> SelectReferencesFrom(IEnumerable<IModbusDevice> devices);
}
