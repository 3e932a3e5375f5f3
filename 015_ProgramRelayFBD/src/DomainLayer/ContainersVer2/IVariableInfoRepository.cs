using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.Helper;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

/// <summary>
/// Репозиторий информации о переменных в формате ContainersVer2
/// </summary>
public interface IVariableInfoRepository
{
    /// <summary>
    /// Загрузить добавленные переменные из хранилища
    /// </summary>
    /// <returns>Добавленные переменные</returns>
    IEnumerable<BaseAdditionalVariable> GetAdditionalVariables();

    /// <summary>
    /// Загрузить удаленные переменные из хранилища
    /// </summary>
    /// <returns>Удаленные переменные</returns>
    IEnumerable<RemoteNetworkVariableInfo> GetRemoteNetworkVariables();

    /// <summary>
    /// Returns the variable info with the given identifier.
    /// </summary>
    BaseVariableInfo GetByUniqueId(Guid uniqueId);

    /// <summary>
    /// Получить переменную с информацией о ней по её реальному расположению или null
    /// </summary>
    /// <param name="location">Реальное расположение переменной</param>
    /// <param name="program">Программа</param>
    /// <returns>Переменная с информацией о ней или null</returns>
    BaseVariableInfo GetByRealVariableLocation(VariableLocation location, ProgramCode program);

    /// <summary>
    /// Returns every variable info in the ContainersVer2 format.
    /// </summary>
    IEnumerable<BaseVariableInfo> GetAll();
}
