/*
 * Decides whether a connected device may need a password, and records a device's serial number in
 * the password repository when it turns out to be protected.
 */
using System.Threading;
using System.Threading.Tasks;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;

namespace ProgramRelayFBD
{
	public sealed class RememberDeviceAsPasswordProtectedService : IRememberDeviceAsPasswordProtectedService
	{
		public RememberDeviceAsPasswordProtectedService(IDevicesPasswordRepository devicesPasswordRepository)
		{
			this._devicesPasswordRepository = devicesPasswordRepository;
		}

		public bool IsKnownDeviceMayHavePassword(Device device, DeviceDescription connecteDeviceDescription)
		{
			// The repository is consulted only for ContainersVer2 devices; a null description or
			// any other family always counts as possibly protected.
			return connecteDeviceDescription == null || !(connecteDeviceDescription.DeviceFamily is ContainersVer2System) || this._devicesPasswordRepository.IsKnownToHavePassword(device.SerialNumber);
		}

		public async Task<bool> Remember(DeviceDescription connecteDeviceDescription, Device device, ICheckDevicePasswordService checkDevicePassword)
		{
			// A device that accepts the empty password is not protected: the method returns false
			// and stores nothing.
			if (await checkDevicePassword.CheckDevicePassword(string.Empty, device, CancellationToken.None))
			{
				return false;
			}
			this._devicesPasswordRepository.RememberAsPasswordProtected(device.SerialNumber);
			return true;
		}

		private readonly IDevicesPasswordRepository _devicesPasswordRepository;
	}
}
