using System.Collections.Generic;
using Jalmenex.Compiling.OnlineDebugging;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging;

/// <summary>
/// Представляет интерфейс для работы с сигнатурами в онлайн-дебаге
/// обработка которых осуществляется на стороне симулятора
/// </summary>
public interface IUserProgramStackWritingCommand: IUserProgramStackCommand
{
    /// <summary>
    /// Устанавливает на стек значение для записи в стек при
    /// подготовке массива байтов с командами
    /// </summary>
    /// <returns>
    /// Возвращает записываемое значение в виде массива байтов
    /// в порядке MSB-first
    /// </returns>
    IEnumerable<byte> GetWritingValue();
}
