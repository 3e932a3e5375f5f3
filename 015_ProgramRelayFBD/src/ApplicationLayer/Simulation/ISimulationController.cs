using System;
using System.Threading;
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer.Simulation;

/// <summary>
/// Управление симуляцией.
/// </summary>
public interface ISimulationController
{
    /// <summary>
    /// Запускает симуляцию.
    /// </summary>
    /// <param name="task">Действие.</param>
    /// <param name="cancellation">Токен отмены задачи.</param>
    Task RunSimulationStep(Func<Task> task, CancellationTokenSource cancellation);
}
