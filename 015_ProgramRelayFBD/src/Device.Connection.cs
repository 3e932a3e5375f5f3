/*
 * Sends device search, file writes, password checks and clock reads and writes through one
 * connection service, chosen by ConnectionType. Each service is created on first use and then
 * reused. The Open variants first open the serial port when the link is not Ethernet, and over
 * Ethernet they go straight to identification. TestConnection hands back Dev's value or error text
 * as it stands after identification.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Behaviors;
using ProgramRelayFBD.DomainLayer.Services;
using ProgramRelayFBD.InfrastructureLayer.Details.ContainersVer2;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Поиск прибора, файлы, пароль и часы прибора через службу связи выбранного вида.
    /// </summary>
    public partial class Device : IDevice
    {
        /// <summary>
        /// Kept out of serialization, because the getter recreates each service when it is needed.
        /// </summary>
        [NonSerialized]
        private BaseConnectionService _serialPortConnectionService;
        [NonSerialized]
        private BaseConnectionService _ethernetConnectionService;

        [XmlIgnore]
        public BaseConnectionService ConnectionService
        {
            get
            {
                // Each connection type keeps its own instance. After switching ConnectionType away
                // and back, the earlier service is reused, not rebuilt.
                return ConnectionType == ConnectionType.Ethernet
                    ? _ethernetConnectionService ??= new EthernetConnectionService()
                    : _serialPortConnectionService ??= new SerialPortConnectionService();
            }
        }

        [XmlIgnore]
        internal RebootDeviceStrategyFactory RebootDeviceStrategyFactory { get; } = new RebootDeviceStrategyFactory();

        /// <summary>
        /// Прибор на связи, если он назвал себя; в <paramref name="str"/> возвращается его имя или
        /// причина, по которой он не найден.
        /// </summary>
        public bool TestConnection(out string str)
        {
            // Dev is read only after identification has run, so the text matches this attempt.
            var result = ConnectionService.IdentificationDevice(this);
            str = result ? Dev.Value : Dev.Error;
            return result;
        }

        /// <summary>
        /// Последовательный порт открывается, если он закрыт; не открылся - прибор не найден.
        /// </summary>
        public bool OpenAndTestConnection()
        {
            // The && short-circuits, so a serial port that fails to open skips identification and
            // returns false. The name or error text is discarded.
            return (ConnectionType == ConnectionType.Ethernet || TryOpenPort()) && TestConnection(out _);
        }

        public Task<bool> TestConnectionAsync(CancellationToken token)
        {
            return ConnectionService.IdentificationDeviceAsync(this, token);
        }

        public async Task<bool> OpenAndTestConnectionAsync(CancellationToken token)
        {
            // TryOpenPort runs synchronously before anything is awaited, and only the
            // identification is asynchronous.
            return (ConnectionType == ConnectionType.Ethernet || TryOpenPort()) && await TestConnectionAsync(token);
        }

        public void CloseConnection()
        {
            // Only the service of the current connection type is disconnected. A service created
            // earlier for the other type is not touched.
            ConnectionService.Disconnect(this);
        }

        public Task WriteFileByModbus(Stream fileStream, ushort fileAddress, Action<int> getProgress, string password, CancellationToken cancellationToken, int timeout = -1)
        {
            // The timeout is passed on unchanged, so the default of -1 reaches the service as -1.
            return ConnectionService.WriteFileByModbus(this, fileStream, fileAddress, getProgress, password, cancellationToken, timeout);
        }

        public Task<bool> IsPasswordMatch(string password, CancellationToken token)
        {
            return ConnectionService.IsPasswordMatch(password, this, token);
        }

        public Task<RealDateTime> ReadDateTimeAsync(TimeContainer container, CancellationToken token = default)
        {
            return ConnectionService.ReadDateTimeAsync(this, container, token);
        }

        public Task WriteDateTimeAsync(TimeContainer container, RealDateTime dateTime, CancellationToken token = default)
        {
            // The service takes the date before the device, which is the reverse of this method's
            // order.
            return ConnectionService.WriteDateTimeAsync(dateTime, this, container, token);
        }

        public string GetConnectionName()
        {
            return ConnectionService.GetConnectionName(this);
        }

        public BaseSwitchToEachDeviceService DetectSwitchingDeviceService(DeviceDescription deviceDescription)
        {
            return ConnectionService.DetectSwitchingDeviceService(this, deviceDescription);
        }

        public IDevice CreateDevicePrmProxy(uint slotNumber, string name, int encoding)
        {
            // The proxy gets this device and the service chosen at the moment of the call.
            return new PrmDevice(this, slotNumber, name, encoding, ConnectionService);
        }
    }
}
