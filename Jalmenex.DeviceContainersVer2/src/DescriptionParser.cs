/*
 * Builds the section tree in one pass over the lines, keeping a stack of the sections still open,
 * each paired with a buffer for its text. A closing line must match the section on top of the
 * stack. An opening line attaches the new section to that top section, or to the roots when none
 * is open. Other lines become properties or text of the top section, and a section still open at
 * the end fails the parse.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Jalmenex.DeviceContainersVer2
{
    /// <summary>
    /// Reads the text of a container description. A section opens with [TAG attributes] and
    /// closes with [/TAG]; inside it a line NAME=VALUE or NAME&lt;ATTRIBUTE&gt;=VALUE is a
    /// property, a bracketed line opens a nested section and any other line belongs to the
    /// section's text. Empty lines and lines starting with ';' outside a section's text are
    /// skipped.
    /// </summary>
    public sealed class DescriptionParser
    {
        /// <summary>
        /// The name starts with a letter or underscore, then word characters, dots or dollars, with
        /// an optional attribute free of angle brackets; the value is everything after the first
        /// '=', so A=b=c gives b=c.
        /// </summary>
        private static readonly Regex PropertyLine = new Regex(@"^([A-Za-z_][\w\.\$]*(?:<[^<>]*>)?)=(.*)$", RegexOptions.CultureInvariant);

        public List<DescriptionItem> Parse(string text)
        {
            if (text == null)
            {
                throw new ArgumentNullException(nameof(text));
            }

            var roots = new List<DescriptionItem>();
            var open = new Stack<(DescriptionItem Item, StringBuilder Value)>();
            var lineNumber = 0;
            using (var reader = new StringReader(text))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    lineNumber++;
                    var trimmed = line.Trim();
                    // Closing lines are tested first because [/TAG] also starts with '[' and ends
                    // with ']' and would otherwise open a section.
                    if (trimmed.StartsWith("[/", StringComparison.Ordinal) && trimmed.EndsWith("]", StringComparison.Ordinal))
                    {
                        var tag = trimmed.Substring(2, trimmed.Length - 3).Trim();
                        if (open.Count == 0 || !string.Equals(open.Peek().Item.Tag, tag, StringComparison.Ordinal))
                        {
                            throw new FormatException(string.Format("Line {0}: [/{1}] closes no open section.", lineNumber, tag));
                        }

                        var closed = open.Pop();
                        // A section with no text lines keeps a null Value rather than an empty
                        // string.
                        closed.Item.Value = closed.Value.Length == 0 ? null : closed.Value.ToString();
                        continue;
                    }

                    if (trimmed.StartsWith("[", StringComparison.Ordinal) && trimmed.EndsWith("]", StringComparison.Ordinal))
                    {
                        var header = trimmed.Substring(1, trimmed.Length - 2).Trim();
                        // The tag ends at the first space and the trimmed rest becomes the opening
                        // attributes, e.g. [DESCRIPTOR D1] gives tag DESCRIPTOR and attributes D1.
                        var separator = header.IndexOf(' ');
                        var item = new DescriptionItem(separator < 0 ? header : header.Substring(0, separator))
                        {
                            OpeningAttributes = separator < 0 ? null : header.Substring(separator + 1).Trim()
                        };
                        if (open.Count == 0)
                        {
                            roots.Add(item);
                        }
                        else
                        {
                            open.Peek().Item.Children.Add(item);
                        }

                        open.Push((item, new StringBuilder()));
                        continue;
                    }

                    // Properties are matched on the trimmed line, while text lines are stored
                    // untrimmed so their indentation survives.
                    var property = PropertyLine.Match(trimmed);
                    if (open.Count > 0 && property.Success)
                    {
                        open.Peek().Item.AddProperty(property.Groups[1].Value, property.Groups[2].Value);
                    }
                    else if (open.Count > 0 && (trimmed.Length > 0 || open.Peek().Value.Length > 0))
                    {
                        // Blank lines count as text only once the section's text has begun, so
                        // leading blank lines are dropped; every stored line ends with CRLF.
                        open.Peek().Value.Append(line).Append("\r\n");
                    }
                    else if (trimmed.Length > 0 && !trimmed.StartsWith(";", StringComparison.Ordinal))
                    {
                        // Inside an open section a ';' line that is not a property goes into the
                        // text; only outside every section are such lines skipped.
                        throw new FormatException(string.Format("Line {0}: text outside a section.", lineNumber));
                    }
                }
            }

            if (open.Count > 0)
            {
                throw new FormatException(string.Format("[{0}] is not closed.", open.Peek().Item.Tag));
            }

            return roots;
        }
    }
}
