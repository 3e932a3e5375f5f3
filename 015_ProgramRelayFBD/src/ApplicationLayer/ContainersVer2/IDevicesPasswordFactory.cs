/*
 * Creates the password form shown when passwords don't match, with the given message.
 */
namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    public interface IDevicesPasswordFactory
    {
        IPasswordForm CreatePasswordMatchForm(string matchErrorMessage);
    }
}
