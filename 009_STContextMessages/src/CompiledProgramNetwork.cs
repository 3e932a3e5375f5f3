/*
 * Sealed description of one compiled network: its source file Guid, a PCode byte array kept by
 * reference, an integer network index and an integer stack depth. None of these values is checked.
 */
using System;

namespace STContext.Messages
{
    public sealed class CompiledProgramNetwork
    {
        public Guid SourceFileId { get; }
        public byte[] PCode { get; }
        public int ProgramNetIndex { get; }
        public int UsedStackDepth { get; }
        public CompiledProgramNetwork(Guid sourceFileId, byte[] pCode, int programNetIndex, int usedStackDepth) 
        {
            SourceFileId = sourceFileId;
            this.PCode = pCode;
            this.ProgramNetIndex = programNetIndex;
            this.UsedStackDepth = usedStackDepth;
        }
    }
}
