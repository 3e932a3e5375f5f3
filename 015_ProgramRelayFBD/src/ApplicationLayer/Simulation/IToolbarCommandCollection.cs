using System;
using System.Collections.Generic;

namespace ProgramRelayFBD.ApplicationLayer.Simulation;

/// <summary>
/// Коллекция <see cref="SimulationToolbarCommandEntry"/>.
/// </summary>
public interface IToolbarCommandCollection : IEnumerable<SimulationToolbarCommandEntry>
{
    /// <summary>
    /// Добавляет в коллекцию команду.
    /// </summary>
    /// <param name="entry">Команда, которую необходимо добавить в коллекцию.</param>
    void Add(SimulationToolbarCommandEntry entry);

    /// <summary>
    /// Удаляет из коллекции команду. Вернет false, если не нашел команду по её уникальному идентификатору.
    /// </summary>
    /// <param name="commandUId">Уникальный идентификатор команды, которую необходимо удалить из коллекции.</param>
    /// <param name="entry">Удаленная команда.</param>
    bool TryRemove(Guid commandUId, out SimulationToolbarCommandEntry entry);

    /// <summary>
    /// Удаляет все команды из коллекции.
    /// </summary>
    void Clear();
}
