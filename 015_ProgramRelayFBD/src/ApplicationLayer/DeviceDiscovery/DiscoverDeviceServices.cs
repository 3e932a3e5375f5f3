/*
 * Reads identification data (Dev, Ver and serial number) from relay devices and lists a main
 * device together with the modules in its extension slots. The Modbus services set transport
 * timeouts and then share one base routine that reads three registers into the Device; the TCP
 * variant connects first and drops the connection when discovery fails. The parameter-based
 * service reads and resets the d.sel selector before reading Dev and Ver, and later hands that
 * same selector to the switching service it creates. DetectDevicesService opens the main device,
 * looks up its description, gets a slot-switching service from it and yields each slot whose
 * module answers and has a known description.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Modbus;
using Modbus.Device;
using Jalmenex.MxProtocolCommon;
using Jalmenex.MxProtocolCommon.Connections;
using Jalmenex.MxProtocolCommon.Cryptography;
using Jalmenex.MxProtocolCommon.DataConverters;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.DataCollectors;
using Jalmenex.General;
using ProgramRelayFBD.DomainLayer.Exceptions;
using ProgramRelayFBD.DomainLayer.Helper;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.InfrastructureLayer.Details.ContainersVer2;
using ProgramRelayFBD.Proxies;
using ProgramRelayFBD.Properties;

// ReSharper disable InvokeAsExtensionMethod

namespace ProgramRelayFBD.ApplicationLayer.DeviceDiscovery
{
    /// <summary>
    /// Base for discovery services that talk to a device through its SerialPort; subclasses supply
    /// discovery and the choice of slot-switching service.
    /// </summary>
    internal abstract class BaseDiscoveringDeviceService : IDiscoveringDeviceService
    {
        public abstract bool DiscoverDevice(Device device);
        public abstract Task<bool> DiscoverDeviceAsync(Device device, CancellationToken cancellationToken);

        public abstract BaseSwitchToEachDeviceService DetectSwitchingDeviceService(Device device, DeviceDescription deviceDescription);

        /// <summary>
        /// Read and write timeouts always get the same value; the parameter-based service below
        /// passes 500.
        /// </summary>
        protected static void SetTimeout(SerialPort serialPort, int timeout)
        {
            serialPort.ReadTimeout = timeout;
            serialPort.WriteTimeout = timeout;
        }
    }

    /// <summary>
    /// Base for Modbus discovery; subclasses choose the ModbusMaster and the unit address, then
    /// call the protected routines here.
    /// </summary>
    internal abstract class BaseDiscoverModbusDeviceService : IDiscoveringDeviceService
    {
        public abstract bool DiscoverDevice(Device device);
        public abstract Task<bool> DiscoverDeviceAsync(Device device, CancellationToken cancellationToken);

        /// <summary>
        /// Blocking read of the Dev (0xf000), Ver (0xf010) and serial-number (0xf084) registers.
        /// Dev and Ver are first read into cleared clones, so device.Dev and device.Ver change only
        /// after all three reads succeed; SerialNumber is assigned as soon as its own read
        /// succeeds. On any failure only Dev gets the error, and Ver keeps its previous state.
        /// </summary>
        [SuppressMessage("ReSharper", "AccessToDisposedClosure")]
        protected bool DiscoverDevice(Device device, byte deviceAddress, ModbusMaster modbusMaster)
        {
            // Clearing Value on the clone ensures that no stale value from the original parameter
            // can be copied back.
            Parameter CloneParameter(Parameter parameter)
            {
                var newParameter = (Parameter)parameter.Clone();
                newParameter.Value = null;
                return newParameter;
            }

            void SetValue(Parameter parameter, string value)
            {
                parameter.Value = value;
                parameter.Error = null;
            }

            // The value is cleared with the error so Dev never shows an old value next to a new
            // error.
            void SetError(Parameter parameter, string error)
            {
                parameter.Error = error;
                parameter.Value = null;
            }

            // One connection and one string converter of length 16 serve all three reads.
            var modbusConnection = new ModbusConnection(deviceAddress, new MxDesCrypter());
            var stringConverter = new StringConverter(16);
            var newDev = CloneParameter(device.Dev);
            var newVer = CloneParameter(device.Ver);
            try
            {
                // Result blocks and rethrows a failure wrapped in an AggregateException;
                // GetBaseException in the catch unwraps it to the underlying message.
                newDev.Value = modbusConnection.ReadParameter<string>(modbusMaster, 0xf000, 16, stringConverter).Result;
                newVer.Value = modbusConnection.ReadParameter<string>(modbusMaster, 0xf010, 16, stringConverter).Result;
                device.SerialNumber = modbusConnection.ReadParameter<string>(modbusMaster, 0xf084, 16, stringConverter).Result;
                SetValue(device.Dev, newDev.Value);
                SetValue(device.Ver, newVer.Value);
                return true;
            }
            catch (Exception ex)
            {
                SetError(device.Dev, ex.GetBaseException().Message);
                return false;
            }
        }

        /// <summary>
        /// Async variant that writes directly into device.Dev and device.Ver. Only the first read
        /// is raced against cancellation, so a cancelled token returns false without waiting for
        /// that read to finish; the later reads just receive the token. Cancellation found in the
        /// catch also returns false, and OperationCanceledException from
        /// ThrowIfCancellationRequested is not caught here, so it reaches the caller.
        /// </summary>
        protected virtual async Task<bool> DiscoverDeviceAsync(Device device, byte address, ModbusMaster modbusMaster, CancellationToken cancellationToken)
        {
            var modbusConnection = new ModbusConnection(address, new MxDesCrypter());
            var stringConverter = new StringConverter(16);
            try
            {
                cancellationToken.ThrowIfCancellationRequested();


                // The completion source is cancelled only by the token registration, and disposing
                // the registration detaches it once the race is over.
                var cancellationTaskSource = new TaskCompletionSource<bool>();
                var readDevTask = modbusConnection.ReadParameter<string>(modbusMaster, 0xf000, 16, stringConverter, cancellationToken);

                Task[] tasks = { cancellationTaskSource.Task, readDevTask };
                using (cancellationToken.Register(() => cancellationTaskSource.TrySetCanceled()))
                {
                    await Task.WhenAny(tasks)
                        .WithAggregatedExceptions();
                    // A cancelled completion source means the token fired before the read
                    // completed.
                    if (cancellationTaskSource.Task.IsCanceled)
                        return false;
                }

                // If the read faulted, Result rethrows its failure wrapped in an
                // AggregateException, which the catch below handles.
                device.Dev.Value = readDevTask.Result;
                device.Dev.Error = null;

                cancellationToken.ThrowIfCancellationRequested();
                device.Ver.Value = await modbusConnection.ReadParameter<string>(modbusMaster, 0xf010, 16, stringConverter, cancellationToken)
                    .WithAggregatedExceptions();

                device.SerialNumber = await modbusConnection.ReadParameter<string>(modbusMaster, 0xf084, 16, stringConverter, cancellationToken)
                    .WithAggregatedExceptions();
                return true;
            }
            catch (AggregateException ex)
            {
                // When cancellation caused the failure, Dev and Ver are left as they were.
                if (cancellationToken.IsCancellationRequested)
                {
                    return false;
                }
                device.Dev.Value = null;
                device.Ver.Value = null;
                var exception = ex.Flatten().GetBaseInnerException();
                // SlaveException is reported with the generic connection-error resource; any other
                // failure shows its own message.
                device.Dev.Error = exception is SlaveException ? Resources.DeviceConnectionError : exception.Message;
                // Only the direct inner exception is tested. Rethrowing these transport failures
                // lets the TCP service's catch disconnect.
                if (ex.InnerException is InvalidOperationException || ex.InnerException is IOException)
                {
                    throw;
                }

                return false;
            }
        }

        /// <summary>
        /// Example: 0 slots gives a single-device service, 2 gives a container service that uses
        /// the description's code page, and 1 throws NotSupportedException with the message "1".
        /// </summary>
        public BaseSwitchToEachDeviceService DetectSwitchingDeviceService(Device device, DeviceDescription deviceDescription)
        {
            return deviceDescription.ExtensionSlotCount switch
            {
                0 => new SwitchToSingleDeviceService(device),
                2 => new SwitchToContainerPrmDevice(device, deviceDescription.CodePage),
                _ => throw new NotSupportedException(deviceDescription.ExtensionSlotCount.ToString())
            };
        }
    }

    /// <summary>
    /// Enumerates the main device and its slot modules for a caller that reads the results lazily.
    /// </summary>
    public sealed class DetectDevicesService
    {
        private readonly IDeviceTargetRepository _loadedTargetRepo;

        public DetectDevicesService(IDeviceTargetRepository loadedTargetRepo)
        {
            _loadedTargetRepo = loadedTargetRepo;
        }

        /// <summary>
        /// Iterator, so nothing runs until enumeration starts. The main device comes as slot 0 even
        /// when its description is null; in that case deviceNotFound gets its Dev value and
        /// enumeration stops. Modules that cannot be opened and read are skipped silently, and
        /// unknown ones are reported and skipped.
        /// </summary>
        public IEnumerable<(uint Slot, IDevice Device, DeviceDescription Description)> DetectStartingFromMainDevice(Device mainDevice, Action<string> deviceNotFound)
        {
            Parameter dev = mainDevice.Dev;
            // If the connection test fails, nothing is yielded at all.
            if (!mainDevice.OpenAndTestConnection())
                yield break;
            // A Dev value with no loaded target gives a null description via the null-conditional
            // call.
            DeviceDescription mainDeviceDescription = _loadedTargetRepo.GetByDevValue(dev.Value)
                ?.GetDeviceDescription();
            yield return (0, mainDevice, mainDeviceDescription);
            if (mainDeviceDescription == null)
            {
                deviceNotFound(dev.Value);
                yield break;
            }
            
            BaseSwitchToEachDeviceService switchToDeviceService = mainDevice.DetectSwitchingDeviceService(mainDeviceDescription);
            if (switchToDeviceService == null)
                yield break;
            // Slots are numbered from 1 to ExtensionSlotCount inclusive; a count of 2 probes slots
            // 1 and 2.
            for (uint i = 1; i <= mainDeviceDescription.ExtensionSlotCount; i++)
            {
                IDevice moduleDevice = switchToDeviceService.SwitchToDevice(i, "");
                Parameter moduleDev = moduleDevice.Dev;
                Parameter moduleVer = moduleDevice.Ver;
                if (!moduleDevice.OpenAndRead(new[] { moduleDev, moduleVer }))
                    continue;

                DeviceDescription moduleDeviceDescription = GetModuleDeviceDescription(moduleDev.Value);
                if (moduleDeviceDescription == null)
                {
                    deviceNotFound(moduleDev.Value);
                    continue;
                }
                yield return (i, moduleDevice, moduleDeviceDescription);
            }
        }
        /// <summary>
        /// Compares case-insensitively with the invariant culture, and the first matching module
        /// description wins.
        /// </summary>
        private static DeviceDescription GetModuleDeviceDescription(string dev)
        {
            return ModuleDescriptionAgent.Instance.GetModuleDescriptions()
                .FirstOrDefault(item => string.Equals(dev, item.Dev, StringComparison.InvariantCultureIgnoreCase));
        }
    }

    /// <summary>
    /// Discovers over a serial Modbus master and reads at the device's own address, cast to byte.
    /// </summary>
    internal sealed class DiscoverModbusSerialPortDeviceService : BaseDiscoverModbusDeviceService
    {
        private readonly ModbusMaster _modbusMaster;

        public DiscoverModbusSerialPortDeviceService(ModbusMaster modbusMaster)
        {
            _modbusMaster = modbusMaster;
        }

        /// <summary>
        /// The 1500 ms timeouts are set again on every call, before reading.
        /// </summary>
        public override bool DiscoverDevice(Device device)
        {
            this.SetTimeout();
            return this.DiscoverDevice(device, (byte)device.AddressDevice, this._modbusMaster);
        }

        public override async Task<bool> DiscoverDeviceAsync(Device device, CancellationToken cancellationToken)
        {
            this.SetTimeout();
            return await this.DiscoverDeviceAsync(device, (byte)device.AddressDevice, this._modbusMaster, cancellationToken);
        }

        private void SetTimeout()
        {
            this._modbusMaster.Transport.ReadTimeout = 1500;
            this._modbusMaster.Transport.WriteTimeout = 1500;            
        }
    }

    /// <summary>
    /// Discovers over a Modbus TCP connection from the communication manager, connecting only when
    /// none is open.
    /// </summary>
    internal sealed class DiscoverModbusTcpDeviceService : BaseDiscoverModbusDeviceService
    {
        private readonly ICommunicationManager _comManager;

        public DiscoverModbusTcpDeviceService([NotNull]ICommunicationManager comManager)
        {
            _comManager = comManager ?? throw new ArgumentNullException(nameof(comManager));
        }

        public override bool DiscoverDevice(Device device)
        {
            try
            {
                if (!_comManager.IsConnected)
                {
                    if (!_comManager.TryConnect())
                    {
                        return false;
                    }
                }

                // Timeouts are set only after a connection exists, because they are applied to
                // CurrentCommunication.
                this.SetTimeout();
                // Over TCP the unit address is always 1. A failed read drops the connection, so the
                // next discovery connects again.
                if (this.DiscoverDevice(device, 1, this._comManager.CurrentCommunication))
                {
                    return true;
                }

                _comManager.Disconnect();
                return false;
            }
            catch (Exception)
            {
                _comManager.Disconnect();
                return false;
            }
        }

        /// <summary>
        /// Unlike the synchronous path, a false result keeps the connection open. Only exceptions
        /// disconnect, including the transport exceptions the base routine rethrows and
        /// cancellation raised by ThrowIfCancellationRequested.
        /// </summary>
        public override async Task<bool> DiscoverDeviceAsync(Device device, CancellationToken cancellationToken)
        {
            try
            {
                if (!_comManager.IsConnected)
                {
                    if (!await _comManager.TryConnect(cancellationToken))
                    {
                        return false;
                    }
                }

                this.SetTimeout();
                return await this.DiscoverDeviceAsync(device, 1, this._comManager.CurrentCommunication, cancellationToken);
            }
            catch (Exception)
            {
                _comManager.Disconnect();
                return false;
            }
        }

        private void SetTimeout()
        {
            this._comManager.CurrentCommunication.Transport.ReadTimeout = 1000;
            this._comManager.CurrentCommunication.Transport.WriteTimeout = 1000;
        }
    }

    /// <summary>
    /// Discovery through device parameters. One d.sel parameter instance is kept for the service's
    /// lifetime and shared by discovery and by the d.sel switching service it creates.
    /// </summary>
    internal sealed class DiscoverJalmenexDeviceService : BaseDiscoveringDeviceService
    {
        private readonly Parameter _dSel;

        public DiscoverJalmenexDeviceService()
        {
            _dSel = CreateDSelParameter();
        }

        private static Parameter CreateDSelParameter()
        {
            return new Parameter("d.sel", typeof(byte));
        }

        public override bool DiscoverDevice(Device device)
        {
            return this.DiscoverDevice(device, CancellationToken.None);
        }

        /// <summary>
        /// Runs the blocking routine on a task. The token can prevent the start, and inside the
        /// routine it is checked only once, after the reads.
        /// </summary>
        public override Task<bool> DiscoverDeviceAsync(Device device, CancellationToken cancellationToken)
        {
            return Task.Factory.StartNew(() => this.DiscoverDevice(device, cancellationToken), cancellationToken);
        }

        public override BaseSwitchToEachDeviceService DetectSwitchingDeviceService(Device device, DeviceDescription deviceDescription)
        {
            if (deviceDescription.ExtensionSlotCount == 0)
            {
                return new SwitchToSingleDeviceService(device);
            }
            return this.DetectSwitchingDeviceWithModulesService(device);
        }

        /// <summary>
        /// Writing 0 to d.sel probes whether the device accepts the selector. On success, switching
        /// goes through that same parameter. On failure with last error 40, switching goes through
        /// addresses; any other failure throws NotSupportedException.
        /// </summary>
        internal BaseSwitchToEachDeviceService DetectSwitchingDeviceWithModulesService(Device device)
        {
            SetTimeout(device.SerialPort, 500);
            _dSel.Value = "0";
            var result = device.OpenAndWrite(_dSel);
            if (result)
            {
                return new SwitchToDeviceThroughDSelService(device, _dSel);
            }
            if (device.GetLastError() == 40)
            {
                return new SwitchToDeviceThroughAddressService(device);
            }
            throw new NotSupportedException();
        }

        /// <summary>
        /// Brings d.sel to 0 before reading the identity. Example: reading "3" leads to writing
        /// "0", and the method returns false if that write fails. A read that fails with the
        /// AnyDeviceNotFound error returns false; other read failures fall through to the Dev read.
        /// </summary>
        private bool DiscoverDevice(Device device, CancellationToken cancellationToken)
        {

            SetTimeout(device.SerialPort, 500);
            uint dSelValue;
            var readDSelResult = device.OpenAndRead(this._dSel);
            if (readDSelResult && !(uint.TryParse(_dSel.Value, out dSelValue) && dSelValue == 0))
            {
                this._dSel.Value = "0";
                if (!device.WriteParameter(this._dSel))
                    return false;
            }
            else if (string.Equals(this._dSel.Error, Resources.AnyDeviceNotFound))
            {
                return false;
            }

            // Reads go into clones, and Ver is read only when the Dev read succeeds.
            var dev = (Parameter)device.Dev.Clone();
            var ver = (Parameter)device.Ver.Clone();
            var result = device.ReadParameter(dev);
            if (result)
            {
                device.ReadParameter(ver);
            }

            // The check comes before the copy, so a cancelled call leaves the device's Dev and Ver
            // untouched.
            cancellationToken.ThrowIfCancellationRequested();
            // Values and errors are both copied, so a failed read replaces the earlier state. The
            // result reflects only the Dev read.
            device.Dev.Value = dev.Value;
            device.Dev.Error = dev.Error;
            device.Ver.Value = ver.Value;
            device.Ver.Error = ver.Error;
            return result;
        }
    }

    /// <summary>
    /// Outcome of waiting for a device, carried as an error string.
    /// </summary>
    public class WaitForDeviceResult
    {
        private static WaitForDeviceResult _successResult;

        /// <summary>
        /// One shared success instance, created on first access.
        /// </summary>
        internal static WaitForDeviceResult Success =>
            _successResult ?? (_successResult = new WaitForDeviceResult(string.Empty));

        public string Error { get; private set; }

        private WaitForDeviceResult(string error)
        {
            this.Error = error;
        }

        /// <summary>
        /// A new instance on each call, with the error text "timeout".
        /// </summary>
        internal static WaitForDeviceResult AsTimeoutError()
        {
            return new WaitForDeviceResult("timeout");
        }
    }
}
