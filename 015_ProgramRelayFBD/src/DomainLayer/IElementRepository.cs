namespace ProgramRelayFBD.DomainLayer;

/// <summary>
/// Интерфейс поиска элементов по их UniqueIDs связей
/// </summary>
public interface IElementRepository
{
    /// <summary>
    /// Немедленный поиск в словаре FindByUniqueId
    /// </summary>
    /// <param name="elementId">Уникальный идентфикатор элемента</param>
    /// <returns>Ссылка на элемент по заданному идентификатору</returns>
    Element FindByUniqueId(Guid elementId);
}
