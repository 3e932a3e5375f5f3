/*
 * Internal domain event holding the online-debugging scheme view it concerns, stored as passed
 * without a null check.
 */
using ProgramRelayFBD.ApplicationLayer.OnlineDebugging;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging.Events
{
    internal sealed class DeviceDataNotReadyEvent : DomainTemplates.DomainEvent
    {
        internal IOnlineDebuggingSchemeView DebuggingSchemeView { get; }

        internal DeviceDataNotReadyEvent(IOnlineDebuggingSchemeView debuggingSchemeView)
        {
            DebuggingSchemeView = debuggingSchemeView;
        }
    }
}
