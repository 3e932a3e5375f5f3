using System.Net;

namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Helpers for texts shown in tooltips and messages.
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
    }
}
