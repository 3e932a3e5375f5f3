/*
 * Domain event holding the online-debugging scheme view it concerns, set once in the constructor
 * without a null check.
 */
using ProgramRelayFBD.ApplicationLayer.OnlineDebugging;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging.Events
{
    public sealed class ProgramWasDisabledEvent : DomainTemplates.DomainEvent
    {
        public ProgramWasDisabledEvent(IOnlineDebuggingSchemeView debuggingSchemeView)
        {
            DebuggingSchemeView = debuggingSchemeView;
        }

        public IOnlineDebuggingSchemeView DebuggingSchemeView { get; }
    }
}
