using System.Collections.Generic;
using Jalmenex.Compiling.OnlineDebugging;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging;

/// <summary>
/// Stores the array write commands of each pin shape. Fixed writes persist across updates, while
/// single writes are dropped by ClearSingleWriteCommands once sent. All getters return an empty
/// list, never null, when nothing is stored, so callers need no null check. Update replaces the
/// stored commands of the given shape.
/// </summary>
public interface IArrayElementsWriteCommandsRepository
{
    /// <summary>
    /// Обновить данные хранимых команд.
    /// </summary>
    /// <param name="pinShape">
    /// Соответствующая пину отображаемая фигура.
    /// </param>
    /// <param name="fixWriteCommands">
    /// Команды фиксированной записи элементов массива.
    /// </param>
    /// <param name="singleWriteCommands">
    /// Команды однократной записи элементов массива.
    /// </param>
    void Update(
        IOnlineDebugPinShape pinShape,
        IEnumerable<IUserProgramCommand> fixWriteCommands,
        IEnumerable<IUserProgramCommand> singleWriteCommands);

    /// <summary>
    /// Получить команды всех фиксированных записей.
    /// </summary>
    /// <returns>
    /// Возвращает список команд.
    /// Если команды отсутствуют, то возвращает пустой список.
    /// </returns>
    IReadOnlyList<IUserProgramCommand> GetFixWriteCommands();

    /// <summary>
    /// Получить команды однократной записи определённой фигуры массива.
    /// </summary>
    /// <param name="pinShape">
    /// Соответствующая фигура пина симулятора.
    /// </param>
    /// <returns>
    /// Возвращает список команд.
    /// Если команды отсутствуют, то возвращает пустой список.
    /// </returns>
    IReadOnlyList<IUserProgramCommand> GetFixWriteCommands(IOnlineDebugPinShape pinShape);

    /// <summary>
    /// Получить команды всех однократных записей.
    /// </summary>
    /// <returns>
    /// Возвращает список команд.
    /// Если команды отсутствуют, то возвращает пустой список.
    /// </returns>
    IReadOnlyList<IUserProgramCommand> GetSingleWriteCommands();

    /// <summary>
    /// Получить команды однократной записи определённой фигуры массива.
    /// </summary>
    /// <param name="pinShape">
    /// Соответствующая фигура пина симулятора.
    /// </param>
    /// <returns>
    /// Возвращает список команд.
    /// Если команды отсутствуют, то возвращает пустой список.
    /// </returns>
    IReadOnlyList<IUserProgramCommand> GetSingleWriteCommands(IOnlineDebugPinShape pinShape);

    /// <summary>
    /// Удалить команды однократной записи.
    /// </summary>
    void ClearSingleWriteCommands();
}
