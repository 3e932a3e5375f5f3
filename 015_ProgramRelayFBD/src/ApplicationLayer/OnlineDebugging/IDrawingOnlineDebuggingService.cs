/*
 * Extends INService with attaching to and detaching from a device program, updating the current
 * command block with a delayMs value, and disabling debug mode.
 */
using System.Threading;
using System.Threading.Tasks;
using Nevron.Dom;
using Jalmenex.Compiling;

namespace ProgramRelayFBD.ApplicationLayer.OnlineDebugging;

public interface IDrawingOnlineDebuggingService : INService
{
    Task UpdateCurrentCommandBlock(IOnlineDebuggingSchemeView drawingView, int delayMs);
    Task AttachToDeviceProgram(IOnlineDebuggingSchemeView drawingView, CancellationToken token);
    void DetachFromDeviceProgram();
    void DisableDebugMode();
}
