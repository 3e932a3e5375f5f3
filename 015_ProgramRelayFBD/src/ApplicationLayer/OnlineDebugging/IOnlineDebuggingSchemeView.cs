/*
 * A scheme view for online debugging that combines INView, IDocumentContainer and IShowingMessage.
 * It adds enabling and disabling debug mode, attaching to and detaching from the debug program,
 * and creating and compiling user programs. A ProgramItem returned by CreateUserPrograms is the
 * type that both CompilePrograms and EnableOnlineDebuggingMode take.
 */
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using Nevron.Diagram;
using Jalmenex.Compiling;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.DomainLayer.OnlineDebugging;
using ProgramRelayFBD.DomainLayer.ST.Events;
using DomainTemplates;
using Jalmenex.General.Interfaces;

namespace ProgramRelayFBD.ApplicationLayer.OnlineDebugging;

public interface IOnlineDebuggingSchemeView : INView, IDocumentContainer, IShowingMessage
{
    // Видимая клиентская область
    Rectangle GetVisibleClientRectangle();

    /// <summary>
    /// Receives separate domain event handlers for the function and function block building-started
    /// events.
    /// </summary>
    void EnableOnlineDebuggingMode(ProgramItem programItem, AllowedOnlineDebugMode startedOnlineDebugMode,
        DebuggingSettingsViewModel debuggingSettingsViewModel,
        IDomainEventHandler<FunctionBuildingStartedEvent> stFunctionBuildingEventHandler,
        IDomainEventHandler<FunctionBlockBuildingStartedEvent> stFunctionBlockBuildingEventHandler);

    void DisableOnlineDebuggingMode();

    Task AttachToDebugProgram(CancellationToken token);

    void DetachFromDebugProgram();

    Task<ProgramItem> CreateUserPrograms(CancellationToken cancellationToken);

    Task CompilePrograms(ProgramItem programItem, CancellationToken token);
}
