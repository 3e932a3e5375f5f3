/*
 * Awaitable delay in milliseconds that can be cancelled through an optional token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer
{
	public interface ITaskDelayService
	{
		Task Delay(int ms, CancellationToken token = default);
	}
}
