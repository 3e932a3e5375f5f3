/*
 * Command carrying the Guid of a function block, read back through FunctionBlockId; the class
 * itself performs no password check.
 */
using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Commands.ST
{
    public class CheckFunctionBlockPasswordCommand : Command
    {
        public CheckFunctionBlockPasswordCommand(Guid functionBlockId)
        {
            FunctionBlockId = functionBlockId;
        }

        /// <summary>
        /// Идентификатор функционального блока.
        /// </summary>
        public Guid FunctionBlockId { get; }
    }
}
