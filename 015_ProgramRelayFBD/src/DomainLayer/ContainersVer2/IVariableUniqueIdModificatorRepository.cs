using ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

/// <summary>
/// Репозиторий для хранения данных по модификаторам переменных
/// </summary>
/// <remarks>Используется для решений проблемы связок массивов</remarks>
public interface IVariableUniqueIdModificatorRepository
{
    /// <summary>
    /// Получить модификатор по идентификатору переменной
    /// </summary>
    /// <param name="variableUniqueId">Идентификатор</param>
    /// <returns>Модификатор или значение по умолчанию</returns>
    int? GetModificatorByVariableUniqueId(Guid variableUniqueId);

    /// <summary>
    /// Сохранить модификатор переменной
    /// </summary>
    /// <param name="variableUniqueIdModificator">Модификатор переменной</param>
    void Store(VariableUniqueIdModificator variableUniqueIdModificator);

    /// <summary>
    /// Очистить все модификаторы
    /// </summary>
    void Clear();

    /// <summary>
    /// Получить все модификаторы
    /// </summary>
    /// <returns>Все модификаторы</returns>
    IEnumerable<int> GetAllModificators();
}
