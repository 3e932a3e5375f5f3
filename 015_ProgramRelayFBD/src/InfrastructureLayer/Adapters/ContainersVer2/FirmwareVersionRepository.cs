/*
 * Reads the device firmware version from a version file after asking the containers target to
 * deploy firmware. The repository works only with a ContainersDeviceTarget and fails at
 * construction when given any other target.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2 {
	using System;
	using System.IO;
	using ApplicationLayer.Interfaces;
	using DomainLayer;
	using DomainLayer.ContainersVer2;
	using Properties;

	public sealed class FirmwareVersionRepository : IFirmwareVersionRepository {
		private readonly ContainersDeviceTarget _containerTarget;

		public FirmwareVersionRepository(IDeviceTarget target) {
			if (!(target is ContainersDeviceTarget containersTarget)) {
				throw new InvalidOperationException(nameof(target));
			}

			_containerTarget = containersTarget;
		}

		public Version GetActualFirmwareVersion() {
			_containerTarget.DeployFirmware();
			var firmwareFileName = Path.Combine(JalmenexLogicFolderPath.JalmenexLogicFirmwaresPath, "firmware.ver");

			// A missing file raises InvalidOperationException, while a file that is present but
			// cannot be parsed raises FormatException below.
			if (!File.Exists(firmwareFileName)) {
				throw new InvalidOperationException(Resources.FirmwareFileReadingError);
			}

			using (var versionFile = File.OpenText(firmwareFileName)) {
				try {
					// Only the first line is parsed. ArgumentNullException and FormatException are
					// rethrown as FormatException with the same resource message, and other
					// exceptions pass through unchanged.
					var version = versionFile.ReadLine().ParseSemanticVersion();
					return version;
				}
				catch (Exception e) when (e is ArgumentNullException || e is FormatException) {
					throw new FormatException(Resources.FirmwareFileReadingError);
				}
			}
		}
	}
}
