using System.Collections.Generic;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging;

/// <summary>
/// Представляет сервис, вычисляющий объём команд, необходимых
/// для записи определённого набора ячеек в стековом режиме.
/// </summary>
public interface ICalculateArrayWriteCommandsSizeService
{
    /// <summary>
    /// Рассчитать размер команд, необходимых для записи в указанный
    /// набор ячеек массива.
    /// </summary>
    /// <param name="writingArrayElementsIndexes">
    /// Индексы ячеек массива, в которые осуществляется запись.
    /// </param>
    /// <param name="layout">
    /// Соответствующая стековая сигнатура для заданного массива.
    /// </param>
    /// <returns>
    /// Возвращает размер команд (в байтах).
    /// </returns>
    int CalculateSize(IEnumerable<uint> writingArrayElementsIndexes, ArrayStackLayout layout);
}
