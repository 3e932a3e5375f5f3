using System;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging;

/// <summary>
/// Представляет сервис, вычисляющий доступный размер выделенного
/// для миграций буфера, исходя из выделенного размера буфера
/// при текущей конфигураций дебага схемы
/// </summary>
/// <returns>
/// Возвращает целое число байт, доступных для использования
/// при записи и чтении из памяти камня
/// </returns>
/// <exception cref="InvalidOperationException">
/// Выделенный размер буфера недостаточно для записи хотя бы 1 байта
/// </exception>
public interface ICalculateCommandsBufferAvailableSizeService
{
    /// <summary>
    /// Throws InvalidOperationException when the buffer cannot hold even one byte, so callers must
    /// handle the throw instead of a zero.
    /// </summary>
    int Calculate();
}
