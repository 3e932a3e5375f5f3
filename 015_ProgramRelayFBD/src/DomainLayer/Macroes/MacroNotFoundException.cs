/*
 * Exception with the three usual constructors. The parameterless one sets no message, and no
 * serialization constructor is declared.
 */
using System;

namespace ProgramRelayFBD.DomainLayer.Macroes
{
    public class MacroNotFoundException : Exception
    {
        public MacroNotFoundException()
        {
        }
        
        public MacroNotFoundException(string message) : base(message)
        {
        }
        
        public MacroNotFoundException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
