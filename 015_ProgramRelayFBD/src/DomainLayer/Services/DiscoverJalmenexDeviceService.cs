/*
 * Discovers a relay over its serial port. It first forces the d.sel parameter to 0, then reads Dev
 * and Ver into clones and copies them back to the device. One d.sel Parameter, created in the
 * constructor, is reused both by discovery and by the probe that chooses how to switch between a
 * base unit and its modules, so its Value is state shared across calls. The asynchronous variant
 * just runs the blocking path on a pool thread.
 */
using System.IO.Ports;
using System.Threading;
using System.Threading.Tasks;
using ProgramRelayFBD.DomainLayer.Helper;

namespace ProgramRelayFBD.DomainLayer.Services
{
    /// <summary>
    /// Доменный сервис добавления устройства.
    /// </summary>
    internal sealed class DiscoverJalmenexDeviceService : BaseDiscoveringDeviceService
    {
        #region Constructors: Public

        /// <summary>
        /// Создаёт экземпляр.
        /// </summary>
        public DiscoverJalmenexDeviceService()
        {
            _dSel = CreateDSelParameter();
        }

        #endregion

        #region Methods: Public
        
        public override bool DiscoverDevice(Device device)
        {
            return DiscoverDevice(device, CancellationToken.None);
        }

        public override Task<bool> DiscoverDeviceAsync(Device device, CancellationToken cancellationToken)
        {
            // A token that is already cancelled gives a cancelled task without touching the port.
            // Once discovery is running, cancellation is seen only at the check that follows the
            // reads.
            return Task.Factory.StartNew(() => DiscoverDevice(device, cancellationToken), cancellationToken);
        }

		public override BaseSwitchToEachDeviceService DetectSwitchingDeviceService(Device device, Jalmenex.ProgrammableRelay.DeviceDescription deviceDescription)
		{
            // A device with no extension slots has nothing else to switch to, so it gets the
            // single-device service; otherwise the port is probed.
            if (deviceDescription.ExtensionSlotCount == 0)
			{
				return new SwitchToSingleDeviceService(device);
			}

			return DetectSwitchingDeviceWithModulesService(device);
		}
        #endregion

        #region Methods: Internal

        internal BaseSwitchToEachDeviceService DetectSwitchingDeviceWithModulesService(Device device)
        {
            SetTimeout(device.SerialPort, PortTimeout);

			_dSel.Value = "0";
            // If writing 0 succeeds, switching goes through d.sel and uses this same Parameter
            // instance. If it fails with CommandNotFoundErrorCode, switching falls back to
            // addressing. Any other failure returns null, which callers must handle.
            if (device.OpenAndWrite(_dSel))
            {
                return new SwitchToDeviceThroughDSelService(device, _dSel);
            }

            if (device.GetLastError() == CommandNotFoundErrorCode)
            {
                return new SwitchToDeviceThroughAddressService(device);
            }

            return null;
        }

        private bool DiscoverDevice(Device device, CancellationToken cancellationToken)
        {
            SetTimeout(device.SerialPort, PortTimeout);

            uint dSelValue;
            // Writes 0 only when d.sel was read and holds a non-zero value or text that does not
            // parse. A failed read carries on unless its error equals the not-found resource,
            // which ends discovery with false.
            if (device.ReadParameter(_dSel) && (!uint.TryParse(_dSel.Value, out dSelValue) || dSelValue != 0))
            {
                _dSel.Value = "0";
                if (!device.WriteParameter(_dSel))
                {
                    return false;
                }
            }
            else if (_dSel.Error == Properties.Resources.AnyDeviceNotFound)
            {
                return false;
            }

            // Reading into clones and copying back only after the cancellation check leaves Dev
            // and Ver unchanged when the call is cancelled. The result reflects only the Dev read.
            var deviceParameter = (Parameter)device.Dev.Clone();
            var versionParameter = (Parameter)device.Ver.Clone();

            var result = device.ReadParameter(deviceParameter);

            if (result)
            {
                device.ReadParameter(versionParameter);
            }

            cancellationToken.ThrowIfCancellationRequested();

            device.Dev.Value = deviceParameter.Value;
            device.Dev.Error = deviceParameter.Error;
            device.Ver.Value = versionParameter.Value;
            device.Ver.Error = versionParameter.Error;

            return result;
        }

        #endregion

        #region Methods: Private

        private static Parameter CreateDSelParameter()
        {
            const string dSelName = "d.sel";

            return new Parameter(dSelName, typeof(byte));
        }

        #endregion

        #region Fields

        private readonly Parameter _dSel;
        private const int PortTimeout = 500;
        private const uint CommandNotFoundErrorCode = 40;

        #endregion
    }
}
