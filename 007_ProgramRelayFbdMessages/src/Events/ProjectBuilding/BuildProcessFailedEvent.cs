/*
 * Event carrying the error text of a failed build, stored as given, null included.
 */
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Events.ProjectBuilding
{
    public class BuildProcessFailedEvent : Event
    {
        public string ErrorMessage { get; }

        public BuildProcessFailedEvent(string errorMessage)
        {
            ErrorMessage = errorMessage;
        }
    }
}
