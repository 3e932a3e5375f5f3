/*
 * Immutable language choice pairing display text with a culture name and a selected flag. The
 * constructor rejects a null text or culture name with ArgumentNullException, so neither property
 * is ever null.
 */
using System;

namespace ProgramRelayFBD.DomainLayer
{
    internal sealed class LanguageOption
    {
        public LanguageOption(string text, string cultureName, bool isSelected)
        {
            Text = text ?? throw new ArgumentNullException("text");
            CultureName = cultureName ?? throw new ArgumentNullException("cultureName");
            IsSelected = isSelected;
        }

        #region Properties

        public string Text { get; }

        public string CultureName { get; }

        public bool IsSelected { get; }

        #endregion
    }
}
