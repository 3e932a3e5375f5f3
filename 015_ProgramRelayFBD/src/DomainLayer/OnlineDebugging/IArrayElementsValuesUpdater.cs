namespace ProgramRelayFBD.DomainLayer.OnlineDebugging;

/// <summary>
/// Определяет интерфейс для обновления значений элементов массива
/// </summary>
public interface IArrayElementsValuesUpdater
{
    /// <summary>
    /// Обновляет значения элементов массива.
    /// </summary>
    /// <param name="bytes">
    /// Набор байтов со значениями элементов массива для обновления
    /// </param>
    /// <param name="startElementIndex">
    /// Стартовый индекс первого элемента в наборе байтов
    /// </param>
    /// <param name="elementsCount">
    /// Количество обновляемых элементов начиная со стартового индекса
    /// </param>
    void SetElementsValues(byte[] bytes, int startElementIndex, int elementsCount);
}
