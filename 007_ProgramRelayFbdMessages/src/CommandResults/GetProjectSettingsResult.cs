/*
 * Returns a project's device description as a command result, storing the string exactly as
 * passed, null included.
 */
using CommandProcessor;

namespace ProgramRelayFbd.Messages.CommandResults
{
    public class GetProjectSettingsResult : CommandResult
    {
        public GetProjectSettingsResult(string deviceDescription)
        {
            DeviceDescription = deviceDescription;
        }
        public string DeviceDescription { get; }
    }
}
