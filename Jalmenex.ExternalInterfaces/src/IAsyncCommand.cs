using System.Threading;
using System.Threading.Tasks;

namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// An action that runs asynchronously on demand.
    /// </summary>
    public interface IAsyncCommand
    {
        Task ExecuteAsync(CancellationToken token);
    }
}
