using System.Collections.Generic;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging
{
    public sealed class DebugArrayElementsAvailability : ValueObject<DebugArrayElementsAvailability>
    {
        public IReadOnlyList<uint> Writable { get; }
        public IReadOnlyList<uint> Readable { get; }

        public DebugArrayElementsAvailability(IReadOnlyList<uint> writable, IReadOnlyList<uint> readable)
        {
            Writable = writable;
            Readable = readable;
        }

        /// <summary>
        /// Writable offsets come first, then readable ones, with no separator. So writable [1] with
        /// readable [2] compares equal to writable [] with readable [1, 2].
        /// </summary>
        protected override IEnumerable<object> GetEqualityAttributes()
        {
            foreach (var offset in Writable)
            {
                yield return offset;
            }

            foreach (var offset in Readable)
            {
                yield return offset;
            }
        }
    }
}
