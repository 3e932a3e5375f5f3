/*
 * Connects add-ons to the main form's presenter: each host keeps the presenter and answers add-on
 * queries from its view, device configuration and options. DataCompilationHost builds and loads
 * the project and reports details of the device selected in the view. Rs485DeviceAddOnHost finds
 * the RS-485 master model and shows messages over the main window. Every host deriving from
 * BaseAddOnHost reports the executing assembly's version as the logic version.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.Properties;
using TransportLevel.Interfaces;
using ProgramRelayFBD.Behaviors;

namespace ProgramRelayFBD.Helper.Hosts
{
    abstract class BaseAddOnHost : IAddOnHost
    {
        protected readonly FormPresenter _mainPresenter;

        protected BaseAddOnHost(FormPresenter formPresenter)
        {
            _mainPresenter = formPresenter;
        }

        public Version GetJalmenexLogicVersion()
        {
            // Reads the version of the assembly containing this code, not that of the add-on
            // calling it.
            return Assembly.GetExecutingAssembly().GetName().Version;
        }
    }


    sealed partial class DataCompilationHost : BaseAddOnHost, IDataCompilationHost
    {
        public DataCompilationHost(FormPresenter formPresenter)
            : base(formPresenter)
        { }

        public Task BuildProjectAsync(IProgrammingController programmingController, IMessageStreamOut streamOut)
        {
            if (programmingController == null)
                throw new ArgumentNullException("programmingController");

            // The device description comes from the main device of a freshly created devices
            // configuration, not from the device currently selected in the view.
            var deviceDescription = _mainPresenter.CreateDevicesConfiguration().GetMainDevice().DeviceDescription;
            return _mainPresenter.BuildDevicesConfigurationAsync(deviceDescription, programmingController, streamOut, null);
        }

        public void LoadProjectConfiguration(IDeviceCommunication deviceCommunication, IConfigurationLoader configurationLoader)
        {
            int code = 0;
            // Loads with a zero code and no cancellation, then sends the load command only after
            // the loader call returns.
            configurationLoader.LoadWithoutProtectionParameter(ref code, deviceCommunication, CancellationToken.None);
            deviceCommunication.SendLoadCmd();
        }

        public ITypeValueConverter GetTypeValueConverter(Type type)
        {
            return _mainPresenter.View.Device.GetTypeValueConverter(type);
        }

        public ushort GetLoaderDeviceVersion()
        {
            ushort version;
            // GetFirmwareVersion does the same lookup and then maps the version to a version
            // scheme.
            GetDeviceDescription().FindRealLoaderDeviceVersion(2, out version);
            return version;
        }

        public ushort GetLoaderVersion()
        {
            return GetDeviceDescription().LoaderVersion;
        }

        public string GetDeviceName()
        {
            return GetDeviceDescription().Name;
        }

        public string GetDevValue()
        {
            return GetDeviceDescription().Dev;
        }

        public string GetFirmwareVersion()
        {
            ushort version;
            GetDeviceDescription().FindRealLoaderDeviceVersion(2, out version);
            var schema = _mainPresenter.GetVersionScheme(version);
            // No matching scheme for the loader version yields null instead of an exception.
            if (schema == null)
                return null;
            return schema.Version;
        }

        public bool? UseProgramProtection()
        {
            // Three outcomes: null when the selected device cannot take a key, true when a program
            // key file name is set, and false when it is empty or null.
            if (_mainPresenter.View.CurrentDeviceDescription.CanSetKey == false)
                return null;
            return string.IsNullOrEmpty(_mainPresenter.GetProgramKeyFileName()) == false;
        }

        private DeviceDescription GetDeviceDescription()
        {
            // GetLoaderDeviceVersion, GetLoaderVersion, GetDeviceName, GetDevValue and
            // GetFirmwareVersion all go through here, so with no device selected they throw
            // InvalidOperationException with the DeviceNotSelected text.
            var deviceDescription = _mainPresenter.View.CurrentDeviceDescription;
            if (deviceDescription == null)
                throw new InvalidOperationException(Resources.DeviceNotSelected);
            return deviceDescription;
        }
    }

    sealed class Rs485DeviceAddOnHost : BaseAddOnHost, IRs485DeviceAddOnHost
    {
        public Rs485DeviceAddOnHost(FormPresenter mainPresenter)
            : base(mainPresenter)
        { }

        public IRs485DeviceInfo GetDeviceInfo()
        {
            // Returns the first RS-485 model info in Master mode, or null when the options list
            // none.
            return _mainPresenter.DeviceInterfacesOptions.GetAllModelInfos().OfType<IRs485DeviceInfo>().FirstOrDefault(item => item.Mode == Rs485Mode.Master);
        }

        public DialogResult ShowMessage(string text, MessageBoxButtons buttons, System.Drawing.Image image)
        {
            return MessageBoxEx.Show(_mainPresenter.View.Window, text, Brand.Current.AppTitle, buttons, image);
        }
    }
}
