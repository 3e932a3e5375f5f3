using System.Collections.Generic;
using Jalmenex.Compiling.OnlineDebugging;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging;

/// <summary>
/// Представляет интерфейс для хранения команд чтения и записи, необходимых
/// для онлайн-дебага, а также их перестроения в соответствии с каждым
/// обновлением дебага
/// </summary>
public interface ICollectProgramCommand
{
    /// <summary>
    /// Добавить команды для хранения в контейнере
    /// </summary>
    /// <param name="commands">команды для добавления</param>
    void AddUserProgramCommands(IEnumerable<IUserProgramCommand> commands);

    /// <summary> 
    /// Удаляет все команды для чтения на хранения в контейнере
    /// для возможности перестроения блоков команд.
    /// Команды записи при этом не затрагиваются
    /// </summary>
    void RemoveAllReadingCommands();

    /// <summary>
    /// Получить все хранимые на данный момент в контейнере
    /// пользовательские команды
    /// </summary>
    /// <returns>
    /// Возвращает непустой список всех пользовательских
    /// команд
    /// </returns>
    IReadOnlyList<IUserProgramCommand> GetAllUserProgramCommands();
}
