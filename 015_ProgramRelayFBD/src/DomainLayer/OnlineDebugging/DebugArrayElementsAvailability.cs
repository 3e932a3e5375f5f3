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
        /// The number of writable offsets comes first, then the writable offsets, then the readable ones,
        /// so writable [1] with readable [2] differs from writable [] with readable [1, 2].
        /// </summary>
        protected override IEnumerable<object> GetEqualityAttributes()
        {
            yield return Writable.Count;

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
