/*
 * Pairs a link string with its command; both are set once in the constructor and hidden from
 * editor member listings.
 */
using System.ComponentModel;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.ApplicationLayer.DeviceSettings.BoundaryObjects
{
    
    public class HyperLinkCommand
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string Link { get; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public ICommand Command { get; }

        public HyperLinkCommand(string link, ICommand command)
        {
            this.Link = link;
            this.Command = command;
        }
    }
}
