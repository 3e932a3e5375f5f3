using System.Collections.Generic;

namespace ProgramRelayFBD.DomainLayer.ST;

/// <summary>
/// Интерфейс репозитория системных блоков
/// </summary>
public interface ISystemFunctionBlockRepository
{
    /// <summary>
    /// Загрузить все
    /// </summary>
    /// <returns>Системные блоки</returns>
    IEnumerable<StandardFunctionBlock> LoadAll();

    /// <summary>
    /// Загрузить по имени
    /// </summary>
    /// <param name="name">Имя</param>
    /// <returns>Системный блок</returns>
    StandardFunctionBlock LoadByName(string name);
    
    /// <summary>
    /// Сохранить системный блок
    /// </summary>
    /// <param name="functionBlock">Системный блок</param>
    void Store(StandardFunctionBlock functionBlock);

    /// <summary>
    /// Очистить
    /// </summary>
    void Clear();
}
