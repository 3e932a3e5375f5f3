/*
 * Loads the device targets from description files under the user's application data folder and
 * keeps them in a dictionary keyed by device name, which also serves as a cache. Each target is
 * given a command that unpacks its utilities packet into the device bin folder and a command that
 * deletes that folder again.
 */
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using Jalmenex.ProgrammableRelay.Exceptions;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.Properties;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace ProgramRelayFBD.InfrastructureLayer.ContainersVer2
{
  public sealed class DeviceTargetRepository : ITargetFileRepository
  {

    private readonly IUtilitiesPacketRepository _utilsPacketRepository;
    private readonly DeviceDescriptionRepository _deviceDescriptionRepository;
    /// <summary>
    /// Holds the loaded targets. It is filled only by LoadAllTargets, and it is cleared when
    /// loading hits a duplicate.
    /// </summary>
    private readonly Dictionary<string, IDeviceTarget> DeviceTargets = new Dictionary<string, IDeviceTarget>();

    public DeviceTargetRepository(IUtilitiesPacketRepository utilsPacketRepository)
    {
      _utilsPacketRepository = utilsPacketRepository;
      _deviceDescriptionRepository = new DeviceDescriptionRepository();
    }

    public IEnumerable<IDeviceTarget> LoadAllTargets()
    {
      // Only a non-empty result is cached. If the folder was missing or held no descriptions,
      // later calls scan it again.
      if(DeviceTargets.Any())
  
        return DeviceTargets.Values;

      var devicesFile = Path.Combine(Application.UserAppDataPath, "BinPackets\\PR");

      if (Directory.Exists(devicesFile))
      {
         
        foreach (var (deviceDescription, descriptionPath) in _deviceDescriptionRepository.LoadFromPath(devicesFile))
        {
           // Two descriptions with the same device name abort loading; targets added before the
           // duplicate are discarded.
           if(DeviceTargets.ContainsKey(deviceDescription.Dev))
           {
             DeviceTargets.Clear();
             throw new DeviceDescriptionException(Resources.DeviceAlreadyExists);
           }
      
            // Indexes are assigned before the target is built, so the target sees numbered inputs
            // and outputs.
            deviceDescription.AssignInputVariableIndexes();
            deviceDescription.AssignOutputVariableIndexes();

            var deviceTarget = new ContainersDeviceTarget(
              deviceDescription,
              new DevicePacketResourceRepository(descriptionPath),
              new ProgramRelayFBD.ActionCommand(() => DeployUtils(deviceDescription)), 
              new ProgramRelayFBD.ActionCommand(CleanupDeployment));

            DeviceTargets.Add(deviceDescription.Dev, deviceTarget);
        }
      }
      return DeviceTargets.Values;
    }

    private void DeployUtils(DeviceDescription deviceDescription)
    {
      // The cast throws if the description's family is not a ContainersVer2System.
      _utilsPacketRepository.Unpack(
        ((ContainersVer2System) deviceDescription.DeviceFamily).UtilsPacketVersion, 
        JalmenexLogicFolderPath.JalmenexLogicBinDevicePath);
    }

    private static void CleanupDeployment()
    {
      if ((!Directory.Exists(JalmenexLogicFolderPath.JalmenexLogicBinDevicePath)))
        return;
      
      // Files are removed first, then the whole directory tree is deleted recursively.
      foreach (var file in Directory
                 .GetFiles(JalmenexLogicFolderPath.JalmenexLogicBinDevicePath, "*",
                   SearchOption.AllDirectories))
        File.Delete(file);

      Directory.Delete(JalmenexLogicFolderPath.JalmenexLogicBinDevicePath, true);
    }
  }
}
