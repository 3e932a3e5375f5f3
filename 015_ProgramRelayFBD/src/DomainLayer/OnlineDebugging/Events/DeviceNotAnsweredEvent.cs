/*
 * Public domain event holding the online-debugging scheme view it concerns, stored as passed
 * without a null check.
 */
using ProgramRelayFBD.ApplicationLayer.OnlineDebugging;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging.Events
{
    public sealed class DeviceNotAnsweredEvent : DomainTemplates.DomainEvent
    {
        public IOnlineDebuggingSchemeView DebuggingSchemeView { get; }

        public DeviceNotAnsweredEvent(IOnlineDebuggingSchemeView debuggingSchemeView)
        {
            DebuggingSchemeView = debuggingSchemeView;
        }
    }
}
