using System;
using System.IO.Ports;
using System.Xml.Serialization;
using ProgramRelayFBD.DomainLayer;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Связь с прибором по последовательному порту или по Ethernet. Настройки связи хранятся в
    /// конфигурации приложения (XML), поэтому они открытые свойства; порт создается по ним при
    /// первом обращении.
    /// </summary>
    [Serializable]
    public partial class Device : ICloneable
    {
        [NonSerialized]
        private SerialPort _serialPort;
        private string _portName = "COM1";
        private int _baudRate = 115200;
        private Parity _parity = Parity.None;
        private StopBits _stopBits = StopBits.One;
        private int _dataBits = 8;
        private ConnectionType _connectionType = ConnectionType.SerialPort;

        /// <summary>
        /// Возникает при смене порта, адреса или вида связи, то есть имени текущего подключения.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler CurrentConnectionNameChanged;

        public ConnectionType ConnectionType
        {
            get { return _connectionType; }
            set
            {
                if (_connectionType == value)
                    return;
                TryClosePort();
                _connectionType = value;
                OnCurrentConnectionNameChanged();
            }
        }

        public string PortName
        {
            get { return _portName; }
            set
            {
                if (string.Equals(_portName, value, StringComparison.OrdinalIgnoreCase))
                    return;
                _portName = value;
                ResetSerialPort();
                OnCurrentConnectionNameChanged();
            }
        }

        public int BaudRate
        {
            get { return _baudRate; }
            set
            {
                _baudRate = value;
                if (_serialPort != null)
                    _serialPort.BaudRate = value;
            }
        }

        public Parity Parity
        {
            get { return _parity; }
            set
            {
                _parity = value;
                if (_serialPort != null)
                    _serialPort.Parity = value;
            }
        }

        public StopBits StopBits
        {
            get { return _stopBits; }
            set
            {
                _stopBits = value;
                if (_serialPort != null)
                    _serialPort.StopBits = value;
            }
        }

        public int DataBits
        {
            get { return _dataBits; }
            set
            {
                _dataBits = value;
                if (_serialPort != null)
                    _serialPort.DataBits = value;
            }
        }

        /// <summary>
        /// Адрес прибора в сети Modbus на последовательном порту.
        /// </summary>
        public int AddressDevice { get; set; } = 1;

        [XmlIgnore]
        public string SerialNumber { get; set; }

        [XmlIgnore]
        public SerialPort SerialPort
        {
            get
            {
                return _serialPort ??= new SerialPort(_portName, _baudRate, _parity, _dataBits, _stopBits)
                {
                    ReadTimeout = 1000,
                    WriteTimeout = 1000
                };
            }
        }

        /// <summary>
        /// Открывает последовательный порт, если он еще закрыт; ошибка открытия выбрасывается. По
        /// Ethernet порта нет: кадры загрузчика идут своим соединением TCP (Transmit).
        /// </summary>
        public void OpenPort()
        {
            if (ConnectionType != ConnectionType.Ethernet && !SerialPort.IsOpen)
                SerialPort.Open();
        }

        public bool TryOpenPort()
        {
            try
            {
                OpenPort();
                return true;
            }
            catch (Exception ex) when (ex is UnauthorizedAccessException || ex is System.IO.IOException || ex is InvalidOperationException || ex is ArgumentException)
            {
                return false;
            }
        }

        public void ClosePort()
        {
            if (_serialPort != null && _serialPort.IsOpen)
                _serialPort.Close();
        }

        public bool TryClosePort()
        {
            try
            {
                ClosePort();
                return true;
            }
            catch (System.IO.IOException)
            {
                return false;
            }
        }

        /// <summary>
        /// Копия получает те же настройки и тот же порт, так что модули на одной линии
        /// опрашиваются через один открытый порт, но свои параметры; подписчики событий не
        /// копируются.
        /// </summary>
        public object Clone()
        {
            var clone = (Device)MemberwiseClone();
            clone.CurrentConnectionNameChanged = null;
            clone.Dev = (Parameter)Dev.Clone();
            clone.Ver = (Parameter)Ver.Clone();
            clone.Addr = (Parameter)Addr.Clone();
            clone.Bps = (Parameter)Bps.Clone();
            clone.Sbit = (Parameter)Sbit.Clone();
            return clone;
        }

        private void ResetSerialPort()
        {
            TryClosePort();
            _serialPort?.Dispose();
            _serialPort = null;
        }

        private void OnCurrentConnectionNameChanged()
        {
            CurrentConnectionNameChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
