using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;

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
        /// The text of the HTML as plain text: line breaks as new lines, other tags dropped and
        /// special characters decoded; null gives an empty string.
        /// </summary>
        public static string FromHtml(this string html)
        {
            if (string.IsNullOrEmpty(html))
                return string.Empty;

            var text = Regex.Replace(html, @"<br\s*/?>", Environment.NewLine, RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<[^>]*>", string.Empty);
            return WebUtility.HtmlDecode(text);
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
