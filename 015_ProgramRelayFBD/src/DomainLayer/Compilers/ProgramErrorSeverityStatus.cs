namespace ProgramRelayFBD.DomainLayer.Compilers;

/// <summary>
/// Перечислениме определяет важность сообщения об ошибке
/// </summary>
public enum ProgramErrorSeverityStatus
{
    /// <summary>
    /// Нормально
    /// </summary>
    Normal,

    /// <summary>
    /// Информационное сообщение
    /// </summary>
    Information,

    /// <summary>
    /// Предупреждение
    /// </summary>
    Warning,

    /// <summary>
    /// Ошибка
    /// </summary>
    Error
}
