/*
 * Sealed request for one simulation step, carrying a source file id, a uint time and a DateTime.
 * Unlike ResetSimulationCommand, which uses a Guid, the source file id here is a string.
 */
using CommandProcessor;
using System;

namespace STContext.Messages.Commands
{
    public sealed class MakeSimulationStepCommand : Command
    {
        public string SourceFileId { get; }
        public uint CurrentTime { get; }
        public DateTime CurrentDateTime { get; }
        public MakeSimulationStepCommand(string sourceFileId, uint currentTime, DateTime currentDateTime) 
        {
            this.SourceFileId = sourceFileId;
            this.CurrentTime = currentTime;
            this.CurrentDateTime = currentDateTime;
        }
    }
}
