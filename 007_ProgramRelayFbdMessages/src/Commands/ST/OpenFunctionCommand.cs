/*
 * Command pairing a function's Guid with an editor typed only as object, both stored as given.
 */
using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Commands.ST
{
    public class OpenFunctionCommand : Command
    {
        public Guid FunctionId { get; }
        public object Editor { get; }

        public OpenFunctionCommand(Guid functionId, object editor)
        {
            FunctionId = functionId;
            Editor = editor;
        }
    }
}
