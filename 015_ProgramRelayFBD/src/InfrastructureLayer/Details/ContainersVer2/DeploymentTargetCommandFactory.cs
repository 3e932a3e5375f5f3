/*
 * Wraps deploying a device packet and removing it again as commands tied to one fixed target
 * folder. The deploy command passes that folder and the packet file name it is given to
 * Zipper.ExtractToDirectory. The clean-up command deletes every file below the folder, then the
 * folder tree itself.
 */
using System.IO;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Details.ContainersVer2
{
    public class DeploymentTargetCommandFactory
    {
        private readonly string _pathToDeploy;

        public DeploymentTargetCommandFactory(string pathToDeploy)
        {
            _pathToDeploy = pathToDeploy;
        }

        public ICommand<string> CreateDeployCommand() => new ActionCommand<string>(Deploy);
        public ICommand CreateCleanUpDeploymentCommand() => new ActionCommand(CleanUpDeployment);

        private void Deploy(string devicePacketFileName) => Zipper.ExtractToDirectory(_pathToDeploy, devicePacketFileName);

        private void CleanUpDeployment()
        {
            // A missing folder means there is nothing to remove, and returning early keeps
            // Directory.GetFiles from throwing DirectoryNotFoundException.
            if (!Directory.Exists(_pathToDeploy))
                return;

            foreach (string file in Directory.GetFiles(_pathToDeploy, "*", SearchOption.AllDirectories))
            {
                File.Delete(file);
            }

            Directory.Delete(_pathToDeploy, true);
        }
    }
}
