/*
 * Plain exception offering only a parameterless constructor and one that takes a message text.
 */
using System;
using System.Collections.Immutable;

namespace ProgramRelayFBD.DomainLayer
{
    public class MissingMacroTemplateException : Exception
    {
        public MissingMacroTemplateException() : base() { }
        public MissingMacroTemplateException(string text) : base(text) { }
    }
}
