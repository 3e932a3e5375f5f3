/*
 * Request naming by Guid the source file whose compilation unit is checked before export.
 */
using CommandProcessor;
using System;

namespace STContext.Messages.Commands
{
    public class VerifyCompilationUnitBeforeExportingCommand : Command
    {
        public Guid SourceFileId { get; }
        public VerifyCompilationUnitBeforeExportingCommand(Guid sourceFileId)
        {
            this.SourceFileId = sourceFileId;
        }
    }
}
