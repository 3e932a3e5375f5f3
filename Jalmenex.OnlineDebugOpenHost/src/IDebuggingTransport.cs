using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Jalmenex.OnlineDebugOpenHost
{
    /// <summary>
    /// Carries online-debug requests to the relay and returns its answers.
    /// </summary>
    public interface IDebuggingTransport
    {
        void OpenConnection();

        void CloseConnection();

        /// <summary>
        /// Sends one request and returns the data of the answer.
        /// </summary>
        Task<byte[]> SendData(IEnumerable<byte> data, CancellationToken token);
    }
}
