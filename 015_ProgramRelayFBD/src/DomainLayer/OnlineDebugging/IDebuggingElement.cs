/*
 * Lets a diagram element produce the online-debug commands for its inputs and for its outputs.
 * Both methods take the same five arguments: a program snapshot, a visibility specification, a
 * specification over pin shapes used for arrays, a repository of debug values, and a
 * synchronisation context.
 */
using System.Collections.Generic;
using DomainTemplates;
using Jalmenex.Compiling;
using Jalmenex.Compiling.OnlineDebugging;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging;

public interface IDebuggingElement
{
    IEnumerable<IUserProgramCommand> CreateInputDebugCommands(
        ProgramSnapshot programSnapshot,
        IVisibleElementSpecification specification,
        ISpecification<IOnlineDebugPinShape> arrayShapeSpecification,
        DebugValueRepository debugValueRepository,
        ISynchronizationContext syncContext);

    IEnumerable<IUserProgramCommand> CreateOutputDebugCommands(
        ProgramSnapshot programSnapshot,
        IVisibleElementSpecification specification,
        ISpecification<IOnlineDebugPinShape> arrayShapeSpecification,
        DebugValueRepository debugValueRepository,
        ISynchronizationContext syncContext);
}
