/*
 * Builds Modbus connections and masters for the device. Over Ethernet it goes through one lazily
 * created TCP manager at unit address 1, and over a serial port it uses RTU at AddressDevice. The
 * IP address and port live in fields and are copied into the manager only if it already exists, so
 * they can be set before or after it is created. A change of IP address raises
 * CurrentConnectionNameChanged, and a change of port does not.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Jalmenex.MxProtocolCommon.Connections;
using Jalmenex.MxProtocolCommon.Cryptography;
using Modbus.Device;
using ProgramRelayFBD.DomainLayer;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Обмен с прибором по Modbus: RTU на последовательном порту или TCP по Ethernet.
    /// </summary>
    public partial class Device
    {
        /// <summary>
        /// По Modbus TCP прибор всегда отвечает на адрес 1.
        /// </summary>
        public const byte EthernetUnitAddress = 1;

        /// <summary>
        /// Not serialized: TcpManager rebuilds it from _ipAddress and _tcpPort.
        /// </summary>
        [NonSerialized]
        private TcpCommunicationManager _tcpManager;
        private string _ipAddress = IPAddress.Loopback.ToString();
        private ushort _tcpPort = TcpCommunicationManager.DefaultPort;

        /// <summary>
        /// Адрес прибора в сети Ethernet.
        /// </summary>
        public string IpAddress
        {
            get { return _ipAddress; }
            set
            {
                // Equal text under ordinal comparison skips both the parse and the event.
                if (string.Equals(_ipAddress, value, StringComparison.Ordinal))
                    return;
                _ipAddress = value;
                if (_tcpManager != null)
                    _tcpManager.CurrentIp = IPAddress.Parse(value);
                OnCurrentConnectionNameChanged();
            }
        }

        public ushort TcpPort
        {
            get { return _tcpPort; }
            set
            {
                _tcpPort = value;
                if (_tcpManager != null)
                    _tcpManager.Port = value;
            }
        }

        [XmlIgnore]
        public TcpCommunicationManager TcpManager
        {
            // Created once from the current fields, and later changes reach it through the two
            // setters.
            get { return _tcpManager ??= new TcpCommunicationManager(IPAddress.Parse(_ipAddress)) { Port = _tcpPort }; }
        }

        public IModbusConnection CreateModbusConnection()
        {
            // Each call builds a new connection with its own MxDesCrypter. (byte)AddressDevice
            // keeps only the low byte, so 257 becomes 1.
            return ConnectionType == ConnectionType.Ethernet
                ? new EthernetModbusConnection(new ModbusConnection(EthernetUnitAddress, new MxDesCrypter()), TcpManager)
                : new SerialPortModbusConnection(new ModbusConnection((byte)AddressDevice, new MxDesCrypter()), this);
        }

        /// <summary>
        /// Тайм-аут меньше нуля оставляет тайм-ауты порта как есть.
        /// </summary>
        public IModbusMaster InitilializeModbusMaster(int timeout = Timeout.Infinite)
        {
            // Over Ethernet this returns the manager's current master, and over a serial port a
            // new RTU master on the shared SerialPort each call.
            ModbusMaster master = ConnectionType == ConnectionType.Ethernet
                ? TcpManager.CurrentCommunication
                : ModbusSerialMaster.CreateRtu(SerialPort);
            // Timeout.Infinite is -1, so the default skips this block, while 0 sets both timeouts
            // to zero.
            if (timeout >= 0)
            {
                master.Transport.ReadTimeout = timeout;
                master.Transport.WriteTimeout = timeout;
            }

            return master;
        }

        public async Task<bool> TryOpenConnection()
        {
            // Nothing is awaited on the serial path, so the task completes with TryOpenPort's
            // result. The TCP connect gets CancellationToken.None and cannot be cancelled.
            return ConnectionType == ConnectionType.Ethernet
                ? await TcpManager.TryConnect(CancellationToken.None)
                : TryOpenPort();
        }
    }
}
