using ProgramRelayFBD.DomainLayer.Simulation;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging;

/// <summary>
/// Репозиторий, отображающий веденное пользователем значение в соответствующем режиме отображения.
/// </summary>
public interface ILastEnteredValueRepository<T>
{
    /// <summary>
    /// Сохранить введённое пользователем значение выхода модуля.
    /// </summary>
    /// <param name="shapeValue">
    ///  Фигура, в которой было введено значение.
    /// </param>
    /// <param name="value">
    /// Введенное пользователем значение.
    /// </param>
    void Store(ShapeValue shapeValue, T value);

    /// <summary>
    /// Загрузить введённое пользователем значение для заданной фигуры в соответствующем режиме отображения.
    /// </summary>
    ///
    /// <param name="shapeValue">
    /// Соответствующая фигура.
    /// </param>
    /// 
    /// <returns>
    /// Возвращает ранее введенное значение при его наличии, иначе возвращается значение по умолчанию.
    /// </returns>
    T Load(ShapeValue shapeValue);

    /// <summary>
    /// Удалить ранее сохранённое введённое пользователем значение для указанной фигуры.
    /// </summary>
    ///
    /// <param name="value">
    /// Фигура, для которой необходимо удалить введенное пользователем значение.
    /// </param>
    void RemoveBy(ShapeValue value);
}
