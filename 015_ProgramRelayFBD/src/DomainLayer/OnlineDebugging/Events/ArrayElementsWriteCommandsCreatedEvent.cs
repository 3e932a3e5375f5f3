/*
 * Domain event holding two arrays of write commands and the array pin shape they target. Each
 * array is copied from its sequence when the event is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Jalmenex.Compiling.OnlineDebugging;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging.Events
{
    public class ArrayElementsWriteCommandsCreatedEvent : DomainTemplates.DomainEvent
    {
        public IUserProgramCommand[] ArrayElementsFixWriteCommands { get; }

        public IUserProgramCommand[] ArrayElementsSingleWriteCommands { get; }

        public IOnlineDebugArrayPinShape ArrayPinShape { get; }

        public ArrayElementsWriteCommandsCreatedEvent(IEnumerable<IUserProgramCommand> arrayElementsFixWriteCommands, 
                                                      IEnumerable<IUserProgramCommand> arrayElementsSingleWriteCommands, 
                                                      IOnlineDebugArrayPinShape arrayPinShape)
        {
            // A null sequence becomes an empty array, so readers can iterate both properties
            // without null checks.
            ArrayElementsFixWriteCommands = (arrayElementsFixWriteCommands ?? Enumerable.Empty<IUserProgramCommand>()).ToArray();
            ArrayElementsSingleWriteCommands = (arrayElementsSingleWriteCommands ?? Enumerable.Empty<IUserProgramCommand>()).ToArray();
            // Unlike the command lists, the pin shape is required, and null throws
            // ArgumentNullException.
            ArrayPinShape = arrayPinShape ?? throw new ArgumentNullException(nameof(arrayPinShape));
        }
    }
}
