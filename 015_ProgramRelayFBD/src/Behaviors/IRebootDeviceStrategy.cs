using System.Threading;

namespace ProgramRelayFBD.Behaviors
{
    /// <summary>
    /// Device-specific reboot; the result reports success.
    /// </summary>
    interface IRebootDeviceStrategy
    {
        /// <summary>
        /// Перезапустить устройство
        /// </summary>
        /// <param name="wait">Ждущий поток</param>
        /// <returns>Успешность перезапуска</returns>
        bool WaitingReboot(Device device, int time, WaitHandle wait = null);
    }
}
