namespace ProgramRelayFBD.DomainLayer.Interfaces;

/// <summary>
/// Представляет интерфейс для стилизации элементов при выделении
/// </summary>
internal interface ISelectionStyleableElement
{
    /// <summary>
    /// Установить состояние по умолчанию
    /// </summary>
    void SetDefaultState();
    
    /// <summary>
    /// Установить состояние предупреждения 
    /// </summary>
    void SetWarningState();
    
    /// <summary>
    /// Установить состояние ошибки
    /// </summary>
    void SetErrorState();
    
    /// <summary>
    /// Вывести из замороженного состояния и привести к соответствующему
    /// состоянию выделения
    /// </summary>
    void DefreezeState();
}
