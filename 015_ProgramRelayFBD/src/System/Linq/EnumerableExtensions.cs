using System.Collections.Generic;

namespace System.Linq
{
    /// <summary>
    /// Sequence operators that .NET Framework 4.8 lacks, defined locally.
    /// </summary>
    internal static class EnumerableExtensions
    {
        /// <summary>
        /// The element with the least key; the first of equal ones, default for an empty sequence.
        /// </summary>
        public static TSource MinBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            var comparer = Comparer<TKey>.Default;
            using var enumerator = source.GetEnumerator();
            if (!enumerator.MoveNext())
            {
                return default;
            }

            var min = enumerator.Current;
            var minKey = keySelector(min);
            while (enumerator.MoveNext())
            {
                var key = keySelector(enumerator.Current);
                if (comparer.Compare(key, minKey) < 0)
                {
                    min = enumerator.Current;
                    minKey = key;
                }
            }

            return min;
        }

        /// <summary>
        /// Splits the sequence into arrays of <paramref name="size"/> elements; the last may be shorter.
        /// </summary>
        public static IEnumerable<TSource[]> Chunk<TSource>(this IEnumerable<TSource> source, int size)
        {
            if (size < 1)
            {
                throw new ArgumentOutOfRangeException(nameof(size));
            }

            var chunk = new List<TSource>(size);
            foreach (var item in source)
            {
                chunk.Add(item);
                if (chunk.Count == size)
                {
                    yield return chunk.ToArray();
                    chunk.Clear();
                }
            }

            if (chunk.Count > 0)
            {
                yield return chunk.ToArray();
            }
        }
    }
}
