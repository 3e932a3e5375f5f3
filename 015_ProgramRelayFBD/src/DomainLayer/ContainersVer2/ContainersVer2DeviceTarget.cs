/*
 * Wraps a device description as a deployable target: it loads the device picture from the device's
 * resource packet, copies that packet's resources and a utilities packet into a single bin folder
 * on deploy, and removes that folder on cleanup. Deploy and CleanupDeployment both work on
 * JalmenexLogicFolderPath.JalmenexLogicBinPath and nothing else.
 */
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Helper;
using Jalmenex.ProgrammableRelay.ContainersVer2;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
    public sealed class ContainersVer2DeviceTarget : BaseDeviceTarget, IDeviceTarget
    {
        private readonly IDevicePacketResourceRepository _devicePacketResourceRepository;
        private readonly IUtilitiesPacketRepository _utilsPacketRepository;

        public ContainersVer2DeviceTarget(DeviceDescription deviceDescription,
                                          IDevicePacketResourceRepository devicePacketResourceRepository,
                                          IUtilitiesPacketRepository utilsPacketRepository)
            : base(deviceDescription)
        {
            InOutDescriptionVariableIndexSpecification.Instance.IsSatisfied(deviceDescription);

            _devicePacketResourceRepository = devicePacketResourceRepository;
            _utilsPacketRepository = utilsPacketRepository;
        }

        public override System.Drawing.Image CreateDeviceImage()
        {
            var bitmap = _devicePacketResourceRepository.LoadDeviceImage(DeviceDescription.Image);

            // Pictures whose pixel format has no alpha channel get their white pixels made
            // transparent. Pictures that already carry alpha are returned unchanged.
            if (!System.Drawing.Image.IsAlphaPixelFormat(bitmap.PixelFormat))
            {
                bitmap.MakeTransparent(System.Drawing.Color.White);
            }

            return bitmap;
        }

        public override void Deploy()
        {
            // Packet resources are extracted before the utilities packet is unpacked into the same
            // folder. The cast needs DeviceFamily to be a ContainersVer2System, or an
            // InvalidCastException is thrown before anything is unpacked.
            _devicePacketResourceRepository.ExtractAllResourcesTo(JalmenexLogicFolderPath.JalmenexLogicBinPath);
            _utilsPacketRepository.Unpack(((ContainersVer2System)DeviceDescription.DeviceFamily).UtilsPacketVersion,
                                          JalmenexLogicFolderPath.JalmenexLogicBinPath);
        }

        public override void CleanupDeployment()
        {
            try
            {
                // The whole bin folder is deleted recursively. A missing folder is ignored, so
                // cleanup can run before Deploy or more than once.
                System.IO.Directory.Delete(JalmenexLogicFolderPath.JalmenexLogicBinPath, true);
            }
            catch (System.IO.DirectoryNotFoundException) { }
        }
    }
}
