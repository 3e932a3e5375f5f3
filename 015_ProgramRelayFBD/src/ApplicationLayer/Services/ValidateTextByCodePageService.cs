/*
 * Checks that every character of a text can be encoded in the given code page. The encoder uses an
 * exception fallback, so failing characters are caught one by one and collected. Once all have
 * been checked, a FormatException lists each distinct failing character once, separated by spaces.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalmenex.ExternalInterfaces.Properties;

namespace ProgramRelayFBD.ApplicationLayer.Services
{
    /// <summary> Сервис проверки символов текста по кодовой странице. </summary>
    public sealed class ValidateTextByCodePageService : IValidateTextByCodePageService
    {
        private readonly int _codePage;

        internal ValidateTextByCodePageService(int codePage)
        {
            _codePage = codePage;
        }

        public void Validate(string text)
        {
            var notSupportedSymbols = new List<char>();
            // The encoding is built on each call, and an unknown code page number makes
            // GetEncoding throw before any character is checked.
            var encoding = Encoding.GetEncoding(_codePage, EncoderFallback.ExceptionFallback, DecoderFallback.ExceptionFallback);

            foreach (var symbol in text.ToCharArray())
            {
                try
                {
                    // Characters are encoded one at a time, so a character outside the Basic
                    // Multilingual Plane is tested as two separate surrogate halves.
                    encoding.GetBytes(new[] { symbol });
                }
                catch (EncoderFallbackException)
                {
                    notSupportedSymbols.Add(symbol);
                }
            }

            if (notSupportedSymbols.Count > 0)
            {
                // Distinct keeps first-appearance order: failing characters "x y x z" are listed
                // as "x y z".
                throw new System.FormatException(string.Format(Resources.WrongSymbols, string.Join(" ", notSupportedSymbols.Distinct())));
            }
        }
    }
}
