/*
 * Exception that carries only a message and is visible within its assembly.
 */
namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization;

internal class OpenObsoleteDeviceProjectException : Exception
{
    public OpenObsoleteDeviceProjectException(string message) : base(message)
    {
    }
}
