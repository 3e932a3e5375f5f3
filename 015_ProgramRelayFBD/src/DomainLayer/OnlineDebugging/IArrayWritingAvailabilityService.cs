using System.Collections.Generic;
using Jalmenex.Compiling.OnlineDebugging;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging;

/// <summary>
/// Определяет возможность записи в ячейки массива в соответствии со стеком.
/// </summary> 
public interface IArrayWritingAvailabilityService
{
    /// <summary>
    /// Определяет возможность записи в ячейки массива в соответствии со стеком.
    /// </summary>
    ///
    /// <param name="pinShape">
    /// Соответствующая пину симулятора фигура в онлайн-дебаге.
    /// </param>
    ///
    /// <param name="writingIndexes">
    /// Индексы ячеек массива, в которые осуществляется запись.
    /// </param>
    ///
    /// <param name="layout">
    /// Стековая сигнатура, используемая для расчётов.
    /// </param>
    bool CanFitWritingCommands(
        IOnlineDebugPinShape pinShape,
        IEnumerable<uint> writingIndexes,
        ArrayStackLayout layout);
}
