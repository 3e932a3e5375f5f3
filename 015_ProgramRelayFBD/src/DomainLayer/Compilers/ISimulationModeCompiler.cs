using System.IO;
using Jalmenex.Compiling;

namespace ProgramRelayFBD.DomainLayer.Compilers;

/// <summary>
/// Компилятор, создающий логику функционирования программы в режиме симуляции
/// </summary>
public interface ISimulationModeCompiler
{
    /// <summary>
    /// Выполняем очередной шаг исполнения модели программы
    /// </summary>
    /// <param name="programItems">элементы программы в режиме симуляции</param>
    /// <param name="cancellationToken">объект для прерывания модели программы</param>
    Task StepRunning(ProgramItem programItems, CancellationToken cancellationToken);

    /// <summary>
    /// Получить элементы программы в режиме симуляции
    /// </summary>
    /// <param name="stream">Поток с моделью программы</param>
    /// <param name="cancellationToken">токен для прерывания компилирования</param>
    /// <param name="getElement">Метод получения связанного со сборкой элемента</param>
    /// <returns>Элементы программы в режиме симуляции</returns>
    Task<ProgramItem> CompilingAsync(Stream stream, CancellationToken cancellationToken, Action<Element> getElement);
}
