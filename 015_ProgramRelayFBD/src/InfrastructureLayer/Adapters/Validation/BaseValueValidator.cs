/*
 * Base for text validators. Provides a helper that strips whitespace before parsing.
 */
using System.Text.RegularExpressions;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Validation
{
    internal abstract class BaseValueValidator : IValueValidator
    {
        private const char WhiteSpace = ' ';
        private static readonly Regex WhiteSpaceRegex = new Regex(@"\s+");

        public abstract Jalmenex.ExternalInterfaces.ValidationResult Validate(string value);

        protected static string RemoveWhiteSpaces(string value)
        {
            // The shortcut tests only for a plain space, so text with only tabs or newlines comes
            // back unchanged. Once a space is present, the regex removes every kind of whitespace.
            if (!value.Contains(WhiteSpace))
            {
                return value;
            }
            return WhiteSpaceRegex.Replace(value, string.Empty);
        }
    }
}
