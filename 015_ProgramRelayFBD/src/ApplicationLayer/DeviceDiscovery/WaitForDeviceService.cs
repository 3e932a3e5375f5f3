/*
 * Waits until the device passes a connection test, retrying every five seconds and throwing
 * TimeoutException once the attempts derived from the given milliseconds run out.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer.DeviceDiscovery
{
    internal class WaitForDeviceService : IWaitForDeviceService
    {
        private readonly IDevice _device;
        private readonly ITaskDelayService _taskDelayService;

        public WaitForDeviceService(IDevice device, ITaskDelayService taskDelayService)
        {
            _device = device;
            _taskDelayService = taskDelayService;
        }

        public async Task Wait(int ms)
        {
            // Integer division: ms = 12000 gives 2, so three tests with two delays before
            // throwing; below 5000 allows one test.
            int attempt = ms / 5000;

            while (await _device.TestConnectionAsync(CancellationToken.None) == false)
            {
                if (attempt-- <= 0)
                {
                    throw new TimeoutException();
                }

                await _taskDelayService.Delay(5000, CancellationToken.None);
            }
        }
    }
}
