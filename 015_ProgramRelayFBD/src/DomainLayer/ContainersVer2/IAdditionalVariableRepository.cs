using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

/// <summary>
/// Репозиторий добавленных переменных на диаграмму
/// </summary>
public interface IAdditionalVariableRepository
{
    /// <summary>
    /// Загрузить входную добавленную переменную по идентификатору связанной с ней информации о переменной
    /// </summary>
    /// <param name="variableUniqueId">Идентификатор</param>
    /// <returns>Входная добавленная переменная</returns>
    BaseAdditionalVariable LoadInputVariableByVariableInfo(Guid variableUniqueId);

    /// <summary>
    /// Загрузить выходную добавленную переменную по идентификатору связанной с ней информации о переменной
    /// </summary>
    /// <param name="variableUniqueId">Идентификатор</param>
    /// <returns>Выходная добавленная переменная</returns>
    BaseAdditionalVariable LoadOutputVariableByVariableInfo(Guid variableUniqueId);

    /// <summary>
    /// Содержит ли репозиторий выходную добавленную переменную по идентификатору связанной с ней информации о переменной
    /// </summary>
    /// <param name="variableInfoUId">Идентификатор</param>
    /// <returns>Содержит/не содержит выходную добавленную переменную</returns>
    bool ContainsAdditionalOutputForVariableInfo(Guid variableInfoUId);

    /// <summary>
    /// Сохранить добавленную переменную
    /// </summary>
    /// <param name="additionalVariable">Добавленная переменная</param>
    void Store(BaseAdditionalVariable additionalVariable);

    /// <summary>
    /// Removes every stored additional variable, both inputs and outputs. Any lookup by variable
    /// identifier afterwards finds nothing until new ones are stored.
    /// </summary>
    void Clear();
}
