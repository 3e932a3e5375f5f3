using System;

namespace ProgramRelayFBD.DomainLayer.ST;

/// <summary>
/// Интерфейс репозитория параметров симуляции текущей FBD схемы
/// </summary>
public interface ISimulationParametersRepository
{
    /// <summary>
    /// Сохранить параметры в репозиторий
    /// </summary>
    /// <param name="parameters">Параметры</param>
    void Store(SimulationParameters parameters);

    /// <summary>
    /// Получить параметры по ID элемента вычисления
    /// </summary>
    /// <param name="uniqueId">ID элемента вычисления</param>
    /// <returns>Параметры</returns>
    SimulationParameters LoadByCodeElementId(Guid uniqueId);

    /// <summary>
    /// Удалить параметры для указанного элемента
    /// </summary>
    /// <param name="uniqueId">ID элемента вычисления</param>
    void RemoveCodeElementId(Guid uniqueId);
}
