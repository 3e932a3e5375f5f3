/*
 * Holds a block's compiled code together with its network index, used stack depth and variables.
 * Equality compares the id, index, depth and the variables in order, but not PCode, so results
 * that differ only in code bytes are equal. The variables are copied to an array on construction.
 */
using DomainTemplates;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.DomainLayer.ST
{
    public sealed class CompiledFunctionBlock : ValueObject<CompiledFunctionBlock>
    {
        public Guid UniqueId { get; }
        public byte[] PCode { get; }
        public int ProgramNetIndex { get; }
        public int UsedStackDepth { get; }
        public IReadOnlyCollection<FunctionalBlockVariable> Variables { get; }

        public CompiledFunctionBlock(
            Guid uniqueId,
            byte[] pCode,
            int programNetIndex,
            int usedStackDepth,
            IEnumerable<FunctionalBlockVariable> variables)
        {
            UniqueId = uniqueId;
            PCode = pCode;
            ProgramNetIndex = programNetIndex;
            UsedStackDepth = usedStackDepth;
            Variables = variables.ToArray();
        }

        protected override IEnumerable<object> GetEqualityAttributes()
        {
            yield return UniqueId;
            yield return ProgramNetIndex;
            yield return UsedStackDepth;

            foreach (FunctionalBlockVariable variable in Variables)
                yield return variable;
        }
    }
}
