using System.Collections.Generic;
using Jalmenex.Compiling.OnlineDebugging;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging;

/// <summary>
/// Представляет интерфейс класса, вычисляющего возможность
/// фиксирования порции элементов массива в онлайн-дебаге при
/// ограниченном размере буфера.
/// </summary>
public interface IArrayFixationAvailabilityService
{
    /// <summary>
    /// Определить возможность фиксирования отображения порции элементов
    /// массива в онлайн-дебаге при ограниченном размере буфера.
    /// </summary>
    /// <param name="arrayPinShape">
    /// Фигура массива пина в схеме, для которой проверяется возможность
    /// фиксации порции элементов.
    /// </param>
    /// <param name="ranges">
    /// Диапазоны отображаемых на данный момент в схеме элементов массива.
    /// </param>
    /// <param name="layout">
    /// Стековая сигнатура.
    /// </param>
    /// <returns>
    /// Возвращает true, если возможно зафиксировать порцию элементов, или false,
    /// если размера буфера не достаточно.
    /// </returns>
    bool CanEnableFixation(
        IOnlineDebugArrayPinShape arrayPinShape,
        IReadOnlyList<ArrayRange> ranges,
        ArrayStackLayout layout);
}
