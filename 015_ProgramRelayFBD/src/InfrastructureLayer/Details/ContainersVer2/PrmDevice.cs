/*
 * Presents a module in slot 1 or 2 of a main relay device as its own IDevice. Most calls are
 * forwarded to the main device, and the parameter, load and raw transmit calls throw
 * NotSupportedException. The module's model (Dev) and version (Ver) are read as strings from
 * registers that depend on the slot, through the connection service; blank text counts as the
 * module not being ready. A firmware write to file address 144 takes its own path: a command
 * naming the slot goes to the main device, the stream is cut into loader packets and tunnelled one
 * by one, and the version is then polled to confirm the module answers again. The connection is
 * closed after every write, whether it succeeded or failed.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using Jalmenex.ExternalInterfaces;
using Jalmenex.MxProtocolCommon;
using Jalmenex.MxProtocolCommon.Connections;
using Jalmenex.MxProtocolCommon.DataConverters;
using Modbus.Device;
using ProgramRelayFBD.DomainLayer;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.InfrastructureLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.Services;

namespace ProgramRelayFBD.InfrastructureLayer.Details.ContainersVer2
{
    public sealed class PrmDevice : IDevice
    {
        private readonly Device _mainDevice;
        private readonly uint _slotNumber;
        private readonly int _encoding;
        private readonly BaseConnectionService _connectionService;

        public PrmDevice(Device mainDevice, uint slotNumber, string name, int encoding, BaseConnectionService connectionService)
        {
            _mainDevice = mainDevice ?? throw new ArgumentNullException(nameof(mainDevice));
            _slotNumber = slotNumber;
            Name = name;
            _encoding = encoding;
            _connectionService = connectionService;
        }

        public string Name { get; }

        public ConnectionType ConnectionType => _mainDevice.ConnectionType;

        /// <summary>
        /// Start address and length of the model string for the slot. For example, slot 2 reads
        /// length 4 from 6056. Any other slot number throws, so every model read fails for such a
        /// device.
        /// </summary>
        private (ushort Address, ushort Lenght) DevAddressForSlot
        {
            get
            {
                switch (_slotNumber)
                {
                    case 1: return (6024, 4);
                    case 2: return (6056, 4);
                    default: throw new NotSupportedException(Properties.Resources.PrmConnectionError);
                }
            }
        }

        /// <summary>
        /// Start address and length of the version string for the slot: 6016 for slot 1 and 6048
        /// for slot 2, each of length 4. In both slots the version sits 8 below the model address.
        /// </summary>
        private (ushort Address, ushort Lenght) VerAddressForSlot
        {
            get
            {
                switch (_slotNumber)
                {
                    case 1: return (6016, 4);
                    case 2: return (6048, 4);
                    default: throw new NotSupportedException(Properties.Resources.PrmConnectionError);
                }
            }
        }

        public async Task WriteFileByModbus(Stream fileStream,ushort fileAddress, Action<int> getProgress, string password, CancellationToken cancellationToken, int timeout = 0)
        {
            try
            {
                try
                {
                    // Only address 144 goes through the module tunnel. Every other address is
                    // written straight to the main device with the caller's progress callback and
                    // timeout, and the finally block still closes the connection.
                    if (fileAddress != 144)
                    {
                        await _mainDevice.WriteFileByModbus(fileStream, fileAddress, getProgress, password, cancellationToken, timeout);
                        return;
                    }

                    using var commandMessage = CreateFirmwareCommandMessage();
                    // The slot command is written to address 20480 with no progress callback and
                    // no time limit, before any packet is sent.
                    await _mainDevice.WriteFileByModbus(commandMessage, 20480, null, password, cancellationToken, Timeout.Infinite);
                    // ToArray builds the packets once, so their count is known both for the
                    // remaining-count argument and for the progress figures.
                    var packages = fileStream.ToLoaderPackets().ToArray();
                    var master = (ModbusMaster)_mainDevice.InitilializeModbusMaster();
                    var connection = _mainDevice.CreateModbusConnection();
                    Ver.Value = await ReadPrmVersion();
                    await TryOpenConnection();

                    for (var packageNumber = 0; packageNumber < packages.Length; packageNumber++)
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        // The second argument counts the packets still to follow. With 5 packets
                        // it goes 4, 3, 2, 1, 0, so the last packet carries 0.
                        var request = _connectionService.CreatePrmTunnelRequest(packages[packageNumber], (ushort)(packages.Length - packageNumber - 1), _mainDevice);
                        // The blocking Modbus call runs on a pool thread. The token can only stop
                        // it before it starts, not while a call is already running.
                        await Task.Run(() => master.ExecuteCustomMessage<PrmTunnelResponse>(request), cancellationToken);
                        // Progress is the share of packets sent before this one. With 4 packets it
                        // reports 0, 25, 50 and 75, and this loop never reports 100.
                        getProgress(packageNumber * 100 / packages.Length);
                    }

                    // If the version cannot be read back after the update, that becomes the
                    // failure wrapped below.
                    if (!await CheckForPrmUpdate(master, connection))
                        throw new Exception();
                }
                catch (OperationCanceledException)
                {
                    // Cancellation passes through unchanged, so callers can tell it apart from a
                    // failure. Every other error becomes a DeviceOfflineException that names the
                    // module.
                    throw;
                }
                catch (Exception ex)
                {
                    throw new DeviceOfflineException(string.Format(Properties.Resources.FirmwareUpdateFailure, Name), ex);
                }
            }
            finally
            {
                CloseConnection();
            }
        }

        public async Task<bool> TestConnectionAsync(CancellationToken token)
        {
            // The module is tested only after the main device answers.
            var mainDevice = await _mainDevice.TestConnectionAsync(token);
            if (!mainDevice) return false;

            //Если соединение тестируем на повторное чтение регистров слот карты
            try
            {
                // Both reads must succeed and return non-blank text. A slot other than 1 or 2
                // throws in the address lookup and ends up in the catch, which returns false.
                Dev.Value = await ReadPrmDev();
                Ver.Value = await ReadPrmVersion();
                
                if (string.IsNullOrWhiteSpace(Dev.Value) || string.IsNullOrWhiteSpace(Ver.Value))
                    return false; //ПРМ модуль в неопределенном состоянии
                
                return true; //ПРМ модуль функционально готов к работе
            }
            catch (Exception)
            {
                return false; //ПРМ не определенного состояния или его нет в слоте
            }
        }

        public string SerialNumber => _mainDevice.SerialNumber;
        public TcpCommunicationManager TcpManager => _mainDevice.TcpManager;

        public void EnableLogic(DeviceDescription connectedDescription)
            => throw new NotSupportedException();
        
        public Task<bool> IsPasswordMatch(string password, CancellationToken token)
            => _mainDevice.IsPasswordMatch(password, token);

        public Parameter Dev { get; } = new Parameter();
        public Parameter Ver { get; } = new Parameter();

        /// <summary>
        /// Only Ver and Dev, compared by reference, are read; any other parameter returns false
        /// without a read. The caller's thread blocks on Result, and a read error surfaces as
        /// AggregateException instead of a false result.
        /// </summary>
        public bool OpenAndRead(Parameter parameter)
        {
            if (parameter == Ver)
            {
                var versionReadTask = Task.Run(async () => await ReadPrmVersion());
                Ver.Value = versionReadTask.Result;
                return true;
            }
            
            if (parameter == Dev)
            {
                var modelReadTask = Task.Run(async () => await ReadPrmDev());
                Dev.Value = modelReadTask.Result;
                return true;
            }
            
            return false;
        }
        
        /// <summary>
        /// All stops at the first parameter that returns false, so the parameters after it are not
        /// read. An empty sequence returns true.
        /// </summary>
        public bool OpenAndRead(IEnumerable<Parameter> parameters)
            => parameters.All(OpenAndRead);
      
        public void OpenPort() => _mainDevice.OpenPort();
        
        public bool ReadParameter(Parameter parameter) 
            => throw new NotSupportedException();
        
        public bool WriteParameter(Parameter parameter)
            => throw new NotSupportedException();
        
        public void SendLoadCmd(bool isChecking) 
            => throw new NotSupportedException();
        
        public bool TestConnection(out string str)
            => _mainDevice.TestConnection(out str);
        
        public bool Transmit(IEnumerable<byte> dataSend, out byte[] dataReceive, byte endByte) 
            => throw new NotSupportedException();

        public bool TryClosePort() => _mainDevice.TryClosePort();
        public bool TryOpenPort() => _mainDevice.TryOpenPort();
        /// <summary>
        /// Disconnects the main device through the connection service, because the module has no
        /// connection of its own here.
        /// </summary>
        public void CloseConnection() => _connectionService.Disconnect(_mainDevice);

        public Task<bool> TryOpenConnection() => _mainDevice.TryOpenConnection();
        public IModbusConnection CreateModbusConnection() => _mainDevice.CreateModbusConnection();
        public IModbusMaster InitilializeModbusMaster(int timeout = Timeout.Infinite)
            => _mainDevice.InitilializeModbusMaster(timeout);

        /// <summary>
        /// Polls the version up to three times with growing waits. The delay is multiplied by the
        /// pass number, so the waits are 3000, 6000 and 18000 ms, about 27 s in all, before the
        /// method returns false. Blank text or a read error moves on to the next pass.
        /// </summary>
        private async Task<bool> CheckForPrmUpdate(IModbusMaster master, IModbusConnection connection)
        {
            const int waitTimeInSec = 3000;
            var waitTime = waitTimeInSec;
            const int maxReadControlIteration = 3;
            for (int i = 1; i <= maxReadControlIteration; i++)
            {
                waitTime *= i;
                await Task.Delay(waitTime);
                try
                {
                    var result = await ReadPrmVersion().WithAggregatedExceptions();
                    if (string.IsNullOrWhiteSpace(result))
                        throw new Exception();
                    return true;
                }
                catch (Exception)
                {
                    continue;
                }
            }
            return false;
        }

        /// <summary>
        /// Each read creates a StringConverter sized to the slot's Lenght.
        /// </summary>
        private async Task<string> ReadPrmDev() => await _connectionService.ReadParameter<string>(_mainDevice, DevAddressForSlot.Address, DevAddressForSlot.Lenght, new StringConverter(DevAddressForSlot.Lenght));
        private async Task<string> ReadPrmVersion() => await _connectionService.ReadParameter<string>(_mainDevice, VerAddressForSlot.Address, VerAddressForSlot.Lenght, new StringConverter(VerAddressForSlot.Lenght));

        private Stream CreateFirmwareCommandMessage()
        {
            // The command names the slot; slot 2 gives loadModuleFirmware2. It is encoded with the
            // code page passed to the constructor.
            var text = $"loadModuleFirmware{_slotNumber}";

            return new MemoryStream(System.Text.Encoding.GetEncoding(_encoding).GetBytes(text));
        }
    }
}
