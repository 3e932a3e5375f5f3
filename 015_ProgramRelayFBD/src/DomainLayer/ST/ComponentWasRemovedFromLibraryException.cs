/*
 * Compiler error for an element that refers to a component missing from the library. Both
 * constructors hand everything to CompilerException, so the class adds only its distinct type,
 * which lets callers catch this case separately.
 */
using Nevron.Dom;
using Jalmenex.Compiling;
using ProgramRelayFBD.DomainLayer.Commands;
using System.Collections.Generic;

namespace ProgramRelayFBD.DomainLayer.ST
{
    /// <summary>
    /// Удален компонент из библиотеки, попытка обратиться к нему
    /// </summary>
    public class ComponentWasRemovedFromLibraryException : CompilerException
    {
        public ComponentWasRemovedFromLibraryException(string message, params INNode[] nodes)
            : base(message, nodes)
        {
        }

        public ComponentWasRemovedFromLibraryException(string message,
            IEnumerable<INNode> elements, ClassError classError, params HyperLinkCommand[] hyperLinkCommands)
            : base(message, elements, classError, hyperLinkCommands)
        {
        }
    }
}
