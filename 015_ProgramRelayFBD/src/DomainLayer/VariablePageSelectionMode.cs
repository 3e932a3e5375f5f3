namespace ProgramRelayFBD.DomainLayer;

/// <summary>
/// Способ действия страницы выбора переменной
/// </summary>
public enum VariablePageSelectionMode
{
    /// <summary>
    /// По умолчанию
    /// </summary>
    Default,

    /// <summary>
    /// Выбирать отфильтрованную переменную подходящего типа
    /// </summary>
    PreferTypeOnly
}
