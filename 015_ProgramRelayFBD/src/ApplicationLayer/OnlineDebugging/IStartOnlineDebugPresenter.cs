/*
 * An asynchronous dialog that takes program verification and a debugging transport and returns an
 * AllowedOnlineDebugMode.
 */
using System.Threading.Tasks;
using Jalmenex.Compiling;
using Jalmenex.OnlineDebugOpenHost;
using ProgramRelayFBD.DomainLayer.OnlineDebugging;

namespace ProgramRelayFBD.ApplicationLayer.OnlineDebugging;

public interface IStartOnlineDebugPresenter
{
    Task<AllowedOnlineDebugMode> ShowStartOnlineDebugDialog(IProgramVerification programVerification,
        IDebuggingTransport debuggingTransport);
}
