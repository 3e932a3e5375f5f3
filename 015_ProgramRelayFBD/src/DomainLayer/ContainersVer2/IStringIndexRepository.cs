namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

/// <summary>
/// Репозиторий Индексов строк для контейнера
/// </summary>
public interface IStringIndexRepository
{
    /// <summary>
    /// Сохранить индекс строки в словарь. Индекс строки так же определяет порядок последовательности и элементов в контейнерах
    /// </summary>
    /// <param name="parameterGuid">Идентификатор переменной</param>
    /// <param name="stringIndex">Индекс строки</param>
    void Store(Guid parameterGuid, int stringIndex);

    /// <summary>
    /// Загрузить индекс строки по идентификатору переменной.
    /// Индекс строки так же определяет порядок последовательности и элементов в контейнерах
    /// </summary>
    /// <param name="parameterGuid">Идентификатор переменной</param>
    /// <returns>Индекс строки</returns>
    int? LoadByVariableInfoUniqueId(Guid parameterGuid);
}
