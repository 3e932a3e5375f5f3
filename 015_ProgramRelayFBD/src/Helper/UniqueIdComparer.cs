/*
 * Compares diagram objects by UniqueId instead of by reference, for hashed collections and set
 * operations, and exposes one shared instance.
 */
using System.Collections.Generic;
using Nevron.Dom;

namespace ProgramRelayFBD.Helper
{
    internal sealed class UniqueIdComparer : EqualityComparer<INUniquelyIdentifiable>
    {
        private static readonly UniqueIdComparer _instance = new UniqueIdComparer();

        internal static UniqueIdComparer Instance => _instance;

        public override bool Equals(INUniquelyIdentifiable? x, INUniquelyIdentifiable? y)
        {
            // The same reference, including two nulls, counts as equal, while exactly one null
            // counts as unequal.
            if (ReferenceEquals(x, y))
            {
                return true;
            }

            if (x == null || y == null)
            {
                return false;
            }

            return x.UniqueId == y.UniqueId;
        }

        public override int GetHashCode(INUniquelyIdentifiable obj)
        {
            // Null hashes to 0, which agrees with Equals treating two nulls as equal.
            return obj?.UniqueId.GetHashCode() ?? 0;
        }
    }
}
