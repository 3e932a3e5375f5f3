using System.Collections.Generic;

namespace Jalmenex.OnlineDebugOpenHost
{
    /// <summary>
    /// Pauses before the repeats of a request that the relay could not serve yet.
    /// </summary>
    public interface IAttemptTimeoutProvider
    {
        /// <summary>
        /// One pause in milliseconds per repeat; the request is not repeated more often.
        /// </summary>
        IEnumerable<int> GetTimeoutBetweenAttempts();
    }
}
