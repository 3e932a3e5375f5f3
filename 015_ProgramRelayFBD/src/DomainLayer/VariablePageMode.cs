namespace ProgramRelayFBD.DomainLayer;

/// <summary>
/// Поведение страницы переменной
/// </summary>
public enum VariablePageMode
{
    /// <summary>
    /// Только выбор существующей переменной
    /// </summary>
    SelectOnly,

    /// <summary>
    /// Только создание новой переменной
    /// </summary>
    CreateOnly,

    /// <summary>
    /// По умолчанию, выбор / создание существующей или новой переменной
    /// </summary>
    Default,

    /// <summary>
    /// Фиксированный тип переменной, выбор / создание существующей или новой переменной
    /// </summary>
    FixedVariableType
}
