/*
 * Compiled code of one program element, with its network index and used stack depth. Its entity
 * identity attribute is CodeElementUniqueId alone, so PCode, index and depth take no part in it.
 */
using DomainTemplates;
using System;

namespace ProgramRelayFBD.DomainLayer.ST
{
    public sealed class CompiledProgramNetwork : Entity<Guid>
    {
        public Guid CodeElementUniqueId { get; }
        public byte[] PCode { get; }
        public int ProgramNetIndex { get; }
        public int UsedStackDepth { get; }

        public CompiledProgramNetwork(Guid codeElementUniqueId, byte[] pCode, int programNetIndex, int usedStackDepth)
        {
            CodeElementUniqueId = codeElementUniqueId;
            PCode = pCode;
            ProgramNetIndex = programNetIndex;
            UsedStackDepth = usedStackDepth;
        }

        protected override Guid GetUniqueAttribute()
        {
            return CodeElementUniqueId;
        }
    }
}
