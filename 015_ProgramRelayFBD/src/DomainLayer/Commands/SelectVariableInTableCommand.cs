using System;

namespace ProgramRelayFBD.DomainLayer.Commands
{
    /// <summary>
    /// Opens the variable of the element in the variable table, to be chosen again.
    /// </summary>
    public sealed class SelectVariableInTableCommand : HyperLinkCommand
    {
        public Element Element { get; }

        public SelectVariableInTableCommand(Element element)
        {
            Element = element ?? throw new ArgumentNullException(nameof(element));
        }
    }
}
