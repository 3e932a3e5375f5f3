using System.Collections.Generic;
using Jalmenex.Compiling.OnlineDebugging;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging;

/// <summary>
/// Представляет интерфейс выбора набора элементов, доступных для текущей
/// конфигурации дебага.
/// </summary>
public interface ISelectAvailableToDebugElementsService
{
    /// <summary>
    /// Выбрать набор элементов, доступных в режиме дебага в зависимости
    /// от текущей конфигурации дебага
    /// </summary>
    /// <param name="displayedArrayElementsIndexes">
    /// Набор индексов отображаемых элементов массива
    /// </param>
    /// <param name="writingArrayElementsIndexes">
    /// Набор индексов элементов массива, в которые осуществляется запись.
    /// </param>
    /// <param name="availableBufferSize">
    /// размер выделяемого для миграций в дебаге участка бувера, доступный
    /// для записи команд отображения (в байтах)
    /// </param>
    /// <param name="layout">
    /// Соответствующая стековая сигнатура для заданного массива
    /// </param>
    /// <param name="arrayPinShape">
    /// Массив отображаемых элементов
    /// </param>
    /// <returns>
    /// Возвращает допустимый набор отображаемых элементов, округлённых до
    /// допустимого множества элементов 
    /// </returns>
    DebugArrayElementsAvailability CalculateAvailability(
        IEnumerable<uint> displayedArrayElementsIndexes,
        IEnumerable<uint> writingArrayElementsIndexes,
        int availableBufferSize,
        ArrayStackLayout layout,
        IOnlineDebugArrayPinShape arrayPinShape);
}
