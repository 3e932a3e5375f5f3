using System.Collections.Generic;
using Jalmenex.OnlineDebugOpenHost;

namespace ProgramRelayFBD.InfrastructureLayer.OnlineDebugging;

/// <summary>
/// Провайдер таймаута между отдельными запросами на получение значений тегов реле.
/// </summary>
public sealed class DataCommandAttemptTimeoutProvider : IAttemptTimeoutProvider
{
    /// <summary>
    /// Получение списка таймаутов между отдельными запросами на получение значений тегов реле.
    /// </summary>
    /// <returns>Список таймаутов между запросами в миллисекундах.</returns>
    public IEnumerable<int> GetTimeoutBetweenAttempts()
    {
        // There are five waits, in milliseconds, that grow from 50 ms to 10 s. Their count limits
        // how many attempts the caller can make.
        yield return 50;
        yield return 300;
        yield return 700;
        yield return 3000;
        yield return 10000;
    }
}
