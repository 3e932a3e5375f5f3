/*
 * Forwards delay requests straight to Task.Delay, so the wait can be cancelled through the token.
 */
using ProgramRelayFBD.ApplicationLayer;

namespace ProgramRelayFBD.InfrastructureLayer.Details;

public class TaskDelayService : ITaskDelayService
{
    public Task Delay(int ms, CancellationToken token)
    {
        return Task.Delay(ms, token);
    }
}
