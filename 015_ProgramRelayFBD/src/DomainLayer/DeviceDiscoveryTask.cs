using System;
using System.Threading;
using System.Threading.Tasks;

namespace ProgramRelayFBD.DomainLayer
{
    /// <summary>
    /// Holds the discovery task currently running and the cancellation source handed to it, so a
    /// new discovery can replace the previous one.
    /// </summary>
    public sealed class DeviceDiscoveryTask
    {
        #region Properties

        /// <summary>
        /// Текущая задача обнаружения устройств
        /// </summary>
        public Task CurrentDiscoveryTask => _currentDeviceDiscoveryTask;

        /// <summary>
        /// CancellationTokenSource для текущей задачи обнаружения устройств
        /// </summary>
        public CancellationTokenSource DiscoveryCancellation => _discoveryDevicesCancellation;

        #endregion

        #region Fields

        /// <summary>
        /// Текущая задача обнаружения устройств
        /// </summary>
        private Task _currentDeviceDiscoveryTask;

        /// <summary>
        /// Source для текущей задачи обнаружения устройств
        /// </summary>
        private CancellationTokenSource _discoveryDevicesCancellation;

        #endregion

        #region .ctor

        internal DeviceDiscoveryTask()
        {
            _discoveryDevicesCancellation = new CancellationTokenSource();
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Зарегистрировать новую задачу обнаружения устройств с созданием нового CancellationTokenSource
        /// </summary>
        /// <param name="getTask">Функция-обработчик обнаружения устройств, которой передается новый CancellationTokenSource</param>
        /// <returns>Новая задача</returns>
        public Task RegisterNewDiscoveryTaskWithNewCancellationSource(
            Func<CancellationTokenSource, Task> getTask)
        {
            // The previous source is swapped out and disposed before the new task starts. Anything
            // still holding the old token must not use the old source after this point.
            Interlocked.Exchange(ref _discoveryDevicesCancellation,
                new CancellationTokenSource()).Dispose();
            // The handler receives the new source, not the old one. So cancelling through
            // DiscoveryCancellation affects only the task registered here.
            Interlocked.Exchange(ref _currentDeviceDiscoveryTask,
                getTask(_discoveryDevicesCancellation));

            return _currentDeviceDiscoveryTask;
        }

        /// <summary>
        /// Зарегистрировать новую задачу обнаружения устройств
        /// </summary>
        /// <param name="task">Новая задача</param>
        public void RegisterNewDiscoveryTask(
            Task task)
        {
            // Replaces only the task. The cancellation source stays the same, so the new task
            // shares the current token.
            Interlocked.Exchange(ref _currentDeviceDiscoveryTask, task);
        }

        #endregion
    }
}
