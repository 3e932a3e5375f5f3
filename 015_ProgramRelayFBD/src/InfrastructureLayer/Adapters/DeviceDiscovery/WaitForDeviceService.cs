/*
 * Polls the device after a reboot until a connection test succeeds or the allowed time runs out,
 * pausing 5 seconds between attempts through the injected delay service. WaitForReboot is a single
 * fixed 5-second pause.
 */
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.DeviceDiscovery;
using System.Threading;
using System.Threading.Tasks;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.DeviceDiscovery;

internal class WaitForDeviceService : IWaitForDeviceService
{
    private readonly IDevice _device;
    private readonly ITaskDelayService _taskDelayService;

    public WaitForDeviceService(IDevice device, ITaskDelayService taskDelayService)
    {
        _device = device;
        _taskDelayService = taskDelayService;
    }

    public async Task<WaitForDeviceResult> WaitAfterReboot(int ms)
    {
        // ms becomes a count of 5-second pauses. For example, 12000 gives 2, which means three
        // connection tests with two delays before the timeout. Anything below 5000 gives one test
        // and no delay.
        var attempt = ms / 5000;
        while (true)
        {
            var connectionResult = await _device.TestConnectionAsync(CancellationToken.None);

            if (connectionResult)
                break;

            if (attempt-- <= 0)
                return WaitForDeviceResult.AsTimeoutError();

            await _taskDelayService.Delay(ms: 5000, default);
        }

        return WaitForDeviceResult.Success;
    }

    public async Task WaitForReboot()
    {
        await _taskDelayService.Delay(ms: 5000, CancellationToken.None);
    }
}
