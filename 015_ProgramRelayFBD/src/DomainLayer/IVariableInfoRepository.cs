using ProgramRelayFBD.DomainLayer.Exceptions;

namespace ProgramRelayFBD.DomainLayer;
/// <summary>
/// Репозиторий переменных
/// </summary>
public interface IVariableInfoRepository
{
    /// <summary>
    /// Получить переменную по её уникальному идентификатору
    /// </summary>
    /// <param name="uniqueId">Уникальный идентификатор</param>
    /// <returns>Переменная</returns>
    BaseVariableInfo GetByUniqueId(Guid uniqueId);

    /// <summary>
    /// Добавить переменную
    /// </summary>
    /// <param name="variableInfo">Добавляемая переменная</param>
    /// <exception cref="VariableInfoException">Ошибка при добавлении</exception>
    void Add(BaseVariableInfo variableInfo);

    /// <summary>
    /// Добавить переменную после указанной
    /// </summary>
    void AddAfter(BaseVariableInfo variableInfo, Guid insertAfterVariableId);

    /// <summary>
    /// Получить все переменные
    /// </summary>
    /// <returns>Все переменные</returns>
    IEnumerable<BaseVariableInfo> GetAll();

    /// <summary>
    /// Удалить переменную
    /// </summary>
    /// <param name="variableInfo">Переменная</param>
    /// <returns>Признак того, что переменная успешно удалена</returns>
    bool Remove(BaseVariableInfo variableInfo);

    /// <summary>
    /// изменить позицию переменной
    /// </summary>
    /// <param name="sourceVariableId">перемещаемая переменная</param>
    /// <param name="insertAfterVariableId">идентификатор переменной, после которой реоление должно провестись</param>
    void ChangePosition(Guid sourceVariableId, Guid insertAfterVariableId);

    /// <summary>
    /// Проверить, есть ли переменная в модели
    /// </summary>
    /// <param name="uniqueId">тдентификатор переменной</param>
    bool ContainsByUniqueId(Guid uniqueId);

    /// <summary>
    /// Очистить все содержимое
    /// </summary>
    void Clear();
}
