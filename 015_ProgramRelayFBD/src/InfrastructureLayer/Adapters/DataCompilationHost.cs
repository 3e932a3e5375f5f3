/*
 * Gives an add-on what it needs from the main presenter to build and load a user program. It
 * builds the first scheme document, writes configuration to the device and reads facts about the
 * selected device. The device getters go through GetDeviceDescription, so each one throws
 * InvalidOperationException with the DeviceNotSelected message when no device is chosen.
 */
using ProgramRelayFBD.Behaviors;
namespace ProgramRelayFBD.InfrastructureLayer.Adapters {
	using System;
	using System.IO;
	using System.Linq;
	using System.Threading;
	using System.Threading.Tasks;
	using ApplicationLayer;
	using ApplicationLayer.Interfaces;
	using Nevron.Diagram;
	using Jalmenex.ExternalInterfaces;
	using Jalmenex.ExternalInterfaces.Interfaces;
	using Jalmenex.ProgrammableRelay;
	using TransportLevel.Interfaces;

	internal sealed class DataCompilationHost : BaseAddOnHost, IDataCompilationHost {
		public DataCompilationHost(FormPresenter formPresenter) : base(formPresenter) {}

		public Task BuildProjectAsync(
			IProgrammingController programmingController,
			IProgrammingView programmingView,
			IMessageStreamOut streamOut
		) {
			if (programmingController == null) {
				throw new ArgumentNullException(nameof(programmingController));
			}
			// Only the first scheme document is built; First throws if the presenter returns none.
			var project = _mainPresenter.GetSchemeDocuments().First();

			var compilerFactory = project.CompilerFactory;
			var mainDeviceDescription = _mainPresenter.CreateDevicesConfiguration().GetMainDeviceConfiguration().DeviceDescription;

			// The compiler and build environment are created inside the lambda, so they are made
			// only when RunCompilationTask invokes it. Both use the main device description read
			// above.
			return _mainPresenter.RunCompilationTask(() => _mainPresenter.WriteUserProgramAsync(mainDeviceDescription,
				compilerFactory.CreateCompiler(project.GetMainView() as DrawingView, mainDeviceDescription, true),
				compilerFactory.CreateBuildEnvironment(mainDeviceDescription),
				programmingController, programmingView, streamOut), null);
		}

		public void LoadProjectConfiguration(
			IDeviceCommunication deviceCommunication, IDeviceLoader configurationLoader
		) {
			// configStream starts at zero and is passed by reference to the loader; the
			// configuration is written before the load command is sent.
			var configStream = 0;
			configurationLoader.WriteConfigurationWithoutProtectionParameter(ref configStream, deviceCommunication,
				CancellationToken.None);
			deviceCommunication.SendLoadCmd(false);
		}

		public ITypeValueConverter GetTypeValueConverter(Type type) {
			return _mainPresenter.View.Device.GetTypeValueConverter(type);
		}

		public ushort GetLoaderDeviceVersion() {
			GetDeviceDescription().FindRealLoaderDeviceVersion(2, out var version);

			return version;
		}

		public ushort GetLoaderVersion() {
			return GetDeviceDescription().LoaderVersion;
		}

		public string GetDeviceName() {
			return GetDeviceDescription().Name;
		}

		public string GetDevValue() {
			return GetDeviceDescription().Dev;
		}

		public string GetFirmwareVersion() {
			GetDeviceDescription().FindRealLoaderDeviceVersion(2,
				out var rightLoaderDeviceVersion);

			// Returns null when GetVersionScheme finds no scheme for the loader device version.
			return _mainPresenter.GetVersionScheme(rightLoaderDeviceVersion)?.Version;
		}

		public bool? UseProgramProtection() {
			// There are three outcomes: null when the device cannot take a key, true when a
			// program key file name is set, and false when that name is null or empty.
			return !GetDeviceDescription().CanSetKey
				? null
				: (bool?) !string.IsNullOrEmpty(_mainPresenter.GetProgramKeyFileName());
		}
		
		public Stream GetFirmware() {
			 return Brand.Current.GetTargetsSource().GetFileFirmware(GetDeviceDescription().LoaderDeviceVersion);
		}

		private DeviceDescription GetDeviceDescription() {
			var deviceDescription = _mainPresenter.GetDeviceDescription();

			if (deviceDescription == null) {
				throw new InvalidOperationException(Properties.Resources.DeviceNotSelected);
			}

			return deviceDescription;
		}
	}
}
