/*
 * Command naming by Guid the source file whose simulation is to be reset.
 */
using CommandProcessor;
using System;

namespace STContext.Messages.Commands
{
    public class ResetSimulationCommand : Command
    {
        public Guid SourceFileId { get; }
        public ResetSimulationCommand(Guid sourceFileId)
        {
            this.SourceFileId = sourceFileId;
        }
    }
}
