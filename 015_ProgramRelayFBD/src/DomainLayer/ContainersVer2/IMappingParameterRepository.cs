using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;

using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

/// <summary>
/// Репозиторий маппинг параметров
/// </summary>
public interface IMappingParameterRepository
{
    /// <summary>
    /// Сохранить введенные данные для маппинг параметра переменной
    /// </summary>
    /// <param name="variableId">Идентификатор переменной</param>
    /// <param name="data">Данные маппинг параметра</param>
    void Store(Guid variableId, MappingParameter data);

    /// <summary>
    /// Удалить данные для маппинг параметра переменной
    /// </summary>
    /// <param name="variableId">Идентификатор переменной</param>
    void RemoveByVariableUniqueId(Guid variableId);

    /// <summary>
    /// Получить введенные данные для маппинг параметра переменной
    /// </summary>
    /// <param name="variableId">Идентификатор переменной</param>
    /// <returns>Данные маппинг параметра</returns>
    MappingParameter LoadByVariableUniqueId(Guid variableId);

    /// <summary>
    /// Получить введенные данные для маппинг параметра переменной по заданному расположению в описании
    /// </summary>
    /// <param name="variableLocation">Расположение в описании</param>
    /// <returns>Данные маппинг параметра</returns>
    MappingParameter LoadByRealVariableAddress(VariableLocation variableLocation, IVariableInfoRepository variableInfoRepo, ProgramCode program);

    /// <summary>
    /// Загрузить имена всех маппинг параметров
    /// </summary>
    /// <returns>Имена всех маппинг параметров</returns>
    IEnumerable<string> LoadParameterNames();

    /// <summary>
    /// Returns the parameter paths of the stored mapping parameters without repeats.
    /// </summary>
    IEnumerable<string> LoadUniqueParameterPaths();

    /// <summary>
    /// Загрузить коллекцию маппинг параметров с перечислимыми типами
    /// </summary>
    /// <returns>Коллекция маппинг параметров с перечислимыми типами</returns>
    IEnumerable<MappingParameterSnapshot> LoadParametersWithEnumMappingType();

    /// <summary>
    /// Removes all mapping parameter data for all variables.
    /// </summary>
    void Clear();

    /// <summary>
    /// Содержит ли репозиторий маппинг параметр с идентификатором переменной
    /// </summary>
    /// <param name="variableGuid">Идентификатор переменной</param>
    /// <returns>Содержит / не содержит</returns>
    bool ContainsByVariableUniqueId(Guid variableGuid);
}
