/*
 * Renames an identifier in source text. Both public methods delegate to one regex replace, so
 * function names and function block type names follow the same rules.
 */
using System.Text.RegularExpressions;
using ProgramRelayFBD.ApplicationLayer.ST;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ST
{
    internal class ChangeSourceCodeService : IChangeSourceCodeService
    {
        public string ChangeFunctionName(string sourceCode, string oldName, string newName)
        {
            return ChangeNameInSourceCode(oldName, newName, sourceCode);
        }

        public string ChangeFunctionBlockTypeName(string sourceCode, string oldName, string newName)
        {
            return ChangeNameInSourceCode(oldName, newName, sourceCode);
        }

        private static string ChangeNameInSourceCode(string oldName, string newName, string sourceCode)
        {
            // Matches whole words, ignoring case. A hit is skipped when // appears earlier on its
            // line, or when only whitespace separates it from a preceding (* or a following *).
            return Regex.Replace(sourceCode, @"(?<!\/\/.*)(?<!\(\*\s*)\b" + oldName + @"\b(?!\s*\*\))", newName, RegexOptions.Multiline | RegexOptions.IgnoreCase | RegexOptions.Compiled);
        }
    }
}
