/*
 * Creates the main device target from a dev value string.
 */
namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    using ProgramRelayFBD.DomainLayer;

    public interface IDeployMainDeviceTargetService
    {
        IDeviceTarget DeployByDevValue(string devValue);
    }
}
