namespace ProgramRelayFBD.Views;
/// <summary>
/// Фильтруемый вид
/// </summary>
public interface IFilterableView
{
    ///<summary>
    ///Задание фильтра
    ///</summary>
    ///<param name="filter">фильтр (текст искомого)</param>
    void SetFilter(string filter);
    /// <summary>
    /// Очистка фильтра
    /// </summary>
    void ClearFilter();
    /// <summary>
    /// Текущий фильтр
    /// </summary>
    string Filter { get; }
}
