using System;
using System.Collections.Generic;
using System.Net;

namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Helpers for texts shown in tooltips and messages, and for sequences.
    /// </summary>
    public static class ExtensionMethods
    {
        /// <summary>
        /// The text as HTML: special characters escaped and line breaks as &lt;br/&gt;; null
        /// gives an empty string.
        /// </summary>
        public static string ToHtml(this string text)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;

            return WebUtility.HtmlEncode(text).Replace("\r\n", "<br/>").Replace("\n", "<br/>");
        }

        /// <summary>
        /// The items in their order, each first one of those with the same key; the sequence is
        /// read as it is enumerated.
        /// </summary>
        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));
            if (keySelector == null)
                throw new ArgumentNullException(nameof(keySelector));

            return DistinctByIterator(source, keySelector);
        }

        private static IEnumerable<TSource> DistinctByIterator<TSource, TKey>(IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            var keys = new HashSet<TKey>();
            foreach (var item in source)
            {
                if (keys.Add(keySelector(item)))
                    yield return item;
            }
        }
    }
}
