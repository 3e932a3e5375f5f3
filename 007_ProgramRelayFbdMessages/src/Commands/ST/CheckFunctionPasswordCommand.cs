/*
 * Command carrying the Guid of a function; the constructor argument named functionBlockId is
 * stored as FunctionId.
 */
using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Commands.ST
{
    public class CheckFunctionPasswordCommand : Command
    {
        public CheckFunctionPasswordCommand(Guid functionBlockId)
        {
            FunctionId = functionBlockId;
        }

        /// <summary>
        /// Идентификатор функции.
        /// </summary>
        public Guid FunctionId { get; }
    }
}
