/*
 * Builds the user-program commands that online debugging uses to watch an element's inputs or
 * outputs. Each method works from the element, the compiled program and a synchronization context.
 */
using Jalmenex.Compiling;
using Jalmenex.Compiling.OnlineDebugging;
using Jalmenex.ProgrammableRelay;
using System.Collections.Generic;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging
{
    public interface IDebugCommandFactory
    {
        IEnumerable<IUserProgramCommand> CreateProgramCommandFromElementInputs(
            IBuildingElement element,
            ProgramCode program,
            ISynchronizationContext syncContext);

        IEnumerable<IUserProgramCommand> CreateProgramCommandFromElementOutputs(
            IBuildingElement element,
            ProgramCode program,
            ISynchronizationContext syncContext);
    }
}
