/*
 * Domain event that copies the given commands into an array when it is built, so later changes to
 * the source sequence do not reach it. A null sequence makes ToArray throw, and the pin shape is
 * stored unchecked.
 */
using System.Collections.Generic;
using System.Linq;
using Jalmenex.Compiling.OnlineDebugging;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging.Events
{
    public class ArrayElementsReadCommandsCreatedEvent : DomainTemplates.DomainEvent
    {
        public IUserProgramCommand[] ArrayElementsCommands { get; }
        public IOnlineDebugArrayPinShape ArrayPinShape { get; }

        public ArrayElementsReadCommandsCreatedEvent(IEnumerable<IUserProgramCommand> arrayElementsCommands, 
                                                     IOnlineDebugArrayPinShape arrayPinShape)
        {
            ArrayElementsCommands = arrayElementsCommands.ToArray();
            ArrayPinShape = arrayPinShape;
        }
    }
}
