using System;
using System.Threading.Tasks;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Simulation
{
    /// <summary>
    /// Simulator view state; cycle values with scale are derived from the plain cycle and
    /// ScaleTimeCycle.
    /// </summary>
    internal interface IViewSimulation
    {
        /// <summary>
        /// Interval between redraw frames, changed by ChangeSimulationTimerInterval.
        /// </summary>
        int SimulationTimerInterval { get; }
        uint ValueCycleMsWithScale { get; }
        ScaleTimeCycle ScaleTimeCycle { get; set; }
        uint MaxTimeCycleWithScale { get; }
        /// <summary>
        /// Element whose cycle time is smallest, which bounds the usable cycle.
        /// </summary>
        ICycleTimeArbiter ElementWithMinCycleTime { get; }
        /// <summary>
        /// Unscaled cycle length in milliseconds.
        /// </summary>
        uint ValueCycleMs { get; set; }
        TimeSpan CurrentTime { get; }
        bool IsSimulatorEnabled { get; }
        bool IsTimerSimulatorEnabled { get; }

        /// <summary>
        /// Возвращает текущее время, с учётом масштабирования
        /// </summary>
        DateTime GetCurrentDateTime();

        /// <summary>
        /// Делает сброс симулятора 
        /// </summary>
        Task ResetSimulator(IFormView mainForm);

        /// <summary>
        /// Отключает режим симулятора
        /// </summary>
        void DisableModeSimulator();

        /// <summary>
        /// Включает режим симулятора
        /// </summary>
        Task EnableModeSimulatorAsync(IFormView mainForm);

        /// <summary>
        /// Приостанавливает работу симулятора
        /// </summary>
        void PauseSimulator();

        /// <summary>
        /// Выполняет код один цикл без обработки оконных сообщений 
        /// Без изменения текущего времени !
        /// Если нужно обработать окна нужно делать это вручную 
        /// в потоке исполнения 
        /// </summary>
        Task RunSimulateStep();

        /// <summary>
        /// Запускает симулятор в режиме рантайм запускает калькуляции
        /// </summary>
        void StartRuntimeModeSimulator();

        /// <summary>
        /// Изменяет интервал между кадрами 
        /// </summary>
        void ChangeSimulationTimerInterval(int newSimulationTimerInterval);

        /// <summary>
        /// Останавливает симулятор 
        /// </summary>
        void StopSimulator();
    }
}
