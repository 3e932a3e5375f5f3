using System;
using System.Collections.Generic;

namespace Jalmenex.STLanguage
{
    public static class Extensions
    {
        /// <summary>
        /// Wraps a single item as a one-element sequence.
        /// </summary>
        public static IEnumerable<T> ToEnumerable<T>(T item)
        {
            yield return item;
        }

        /// <summary>
        /// Runs the action on every item, in order, as soon as it is called.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
            {
                action(item);
            }
        }
    }
}
