using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Properties;
using TransportLevel;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Параметры прибора, которые читаются и пишутся по имени через последовательный порт или по
    /// Ethernet.
    /// </summary>
    /// <remarks>
    /// Запрос и ответ передаются кадрами загрузчика (<see cref="LoaderProtocol"/>), по Ethernet - по
    /// своему соединению TCP с адресом и портом прибора. Данные запроса:
    /// адрес прибора, команда (1 - чтение, 2 - запись), свертка имени параметра и его индекс
    /// (0xFFFF у параметра без индекса), по два байта младшим вперед, и при записи значение в
    /// кодовой странице 1251. Данные ответа: 4 байта кода ошибки (0 - успех) и при чтении значение.
    /// </remarks>
    public partial class Device : IParametersCommunication
    {
        private const byte ReadCommand = 1;
        private const byte WriteCommand = 2;
        private const int ErrorCodeSize = 4;
        private static readonly Encoding ValueEncoding = Encoding.GetEncoding(1251);

        [NonSerialized]
        private int _lastError;

        [XmlIgnore]
        public Parameter Dev { get; private set; } = new Parameter("DEV", typeof(string));

        [XmlIgnore]
        public Parameter Ver { get; private set; } = new Parameter("VER", typeof(string));

        [XmlIgnore]
        public Parameter Addr { get; private set; } = new Parameter("Addr", typeof(byte));

        [XmlIgnore]
        public Parameter Bps { get; private set; } = new Parameter("bPS", typeof(int));

        [XmlIgnore]
        public Parameter Sbit { get; private set; } = new Parameter("Sbit", typeof(byte));

        /// <summary>
        /// Код ошибки последнего ответа прибора; 0, если прибор ответил успехом или не ответил.
        /// </summary>
        public int GetLastError()
        {
            return _lastError;
        }

        /// <summary>
        /// Пишет запрос в порт или в соединение TCP и читает ответ до байта
        /// <paramref name="endByte"/>; false, если ответа нет.
        /// </summary>
        public bool Transmit(IEnumerable<byte> dataSend, out byte[] dataReceive, byte endByte)
        {
            var request = dataSend.ToArray();
            var answer = new List<byte>();
            try
            {
                using var client = ConnectionType == ConnectionType.Ethernet
                    ? new System.Net.Sockets.TcpClient(IpAddress, TcpPort) { ReceiveTimeout = SerialPort.ReadTimeout }
                    : null;
                Func<int> readByte;
                if (client != null)
                {
                    var stream = client.GetStream();
                    stream.Write(request, 0, request.Length);
                    readByte = stream.ReadByte;
                }
                else
                {
                    var port = SerialPort;
                    port.DiscardInBuffer();
                    port.Write(request, 0, request.Length);
                    readByte = port.ReadByte;
                }
                while (true)
                {
                    var item = readByte();
                    if (item < 0)
                        throw new IOException();
                    answer.Add((byte)item);
                    if (item == endByte)
                    {
                        dataReceive = answer.ToArray();
                        return true;
                    }
                }
            }
            catch (Exception ex) when (ex is TimeoutException || ex is InvalidOperationException || ex is IOException || ex is System.Net.Sockets.SocketException)
            {
                dataReceive = answer.ToArray();
                return false;
            }
        }

        public bool ReadParameter(Parameter parameter)
        {
            if (!Exchange(parameter, ReadCommand, new byte[0], out var value))
                return false;

            var text = ValueEncoding.GetString(value).TrimEnd('\0');
            // У параметра со списком значений прибор хранит число, а показывается текст.
            var listed = parameter.Values.Where(item => item.Value.ToString() == text).Select(item => item.Key).FirstOrDefault();
            parameter.Value = listed ?? text;
            return true;
        }

        /// <summary>
        /// Параметр только для чтения прибор ведет сам: он не пишется, запись считается успешной.
        /// </summary>
        public bool WriteParameter(Parameter parameter)
        {
            if (parameter.ReadOnly)
                return true;
            var text = parameter.Value ?? string.Empty;
            var listed = parameter.Values.Where(item => item.Key == text).Select(item => (int?)item.Value).FirstOrDefault();
            if (listed.HasValue)
                text = listed.Value.ToString();
            return Exchange(parameter, WriteCommand, ValueEncoding.GetBytes(text), out _);
        }

        public bool OpenAndRead(Parameter parameter)
        {
            return OpenAndRead(new[] { parameter });
        }

        /// <summary>
        /// Останавливается на первом непрочитанном параметре.
        /// </summary>
        public bool OpenAndRead(IEnumerable<Parameter> parameters)
        {
            if (ConnectionType != ConnectionType.Ethernet && !TryOpenPort())
            {
                foreach (var parameter in parameters)
                    parameter.Error = Resources.AnyDeviceNotFound;
                return false;
            }

            return parameters.All(ReadParameter);
        }

        public bool OpenAndWrite(Parameter parameter)
        {
            if (ConnectionType != ConnectionType.Ethernet && !TryOpenPort())
            {
                parameter.Error = Resources.AnyDeviceNotFound;
                return false;
            }

            return WriteParameter(parameter);
        }

        /// <summary>
        /// Пишет все параметры, и те, что идут после незаписанного; результат - по параметру.
        /// </summary>
        public IEnumerable<bool> OpenAndWrite(IEnumerable<Parameter> parameters)
        {
            var list = parameters.ToList();
            if (ConnectionType != ConnectionType.Ethernet && !TryOpenPort())
            {
                foreach (var parameter in list)
                    parameter.Error = Resources.AnyDeviceNotFound;
                return list.Select(_ => false).ToList();
            }

            return list.Select(WriteParameter).ToList();
        }

        /// <summary>
        /// Отбрасывает заданное значение параметра, перечитывая то, что хранит прибор.
        /// </summary>
        public bool ResetParameter(Parameter parameter)
        {
            return ReadParameter(parameter);
        }

        /// <summary>
        /// Команда LOAD перезапускает прибор с записанной программой; при проверке неудачная запись
        /// команды выбрасывается.
        /// </summary>
        public void SendLoadCmd(bool isChecking)
        {
            var load = new Parameter("LOAD", typeof(byte)) { Value = "0" };
            if (!OpenAndWrite(load) && isChecking)
                throw new InvalidOperationException(Resources.String421);
        }

        /// <summary>
        /// Запускает программу прибора (plc.l = 1).
        /// </summary>
        public void EnableLogic(DeviceDescription connectedDescription)
        {
            WriteLogicState("1");
        }

        /// <summary>
        /// Останавливает программу прибора (plc.l = 0), так что выходы не меняются программой.
        /// </summary>
        public void DisableLogic(DeviceDescription connectedDescription)
        {
            WriteLogicState("0");
        }

        private void WriteLogicState(string value)
        {
            var logic = new Parameter("plc.l", typeof(byte)) { Value = value };
            if (!OpenAndWrite(logic))
                throw new InvalidOperationException(logic.Error);
        }

        private bool Exchange(Parameter parameter, byte command, byte[] value, out byte[] answer)
        {
            var index = parameter.HasIndex ? (ushort)parameter.Index : ushort.MaxValue;
            var hash = parameter.HashCode;
            var request = new List<byte>
            {
                (byte)AddressDevice, command, (byte)hash, (byte)(hash >> 8), (byte)index, (byte)(index >> 8)
            };
            request.AddRange(value);

            _lastError = 0;
            answer = new byte[0];
            if (!Transmit(LoaderProtocol.Encode(request), out var frame, LoaderProtocol.EndByte))
            {
                parameter.Error = Resources.AnyDeviceNotFound;
                return false;
            }

            byte[] data;
            try
            {
                data = LoaderProtocol.Unpack(frame);
            }
            catch (LoaderProtocolException)
            {
                parameter.Error = Resources.DeviceConnectionError;
                return false;
            }

            if (data.Length < ErrorCodeSize)
            {
                parameter.Error = Resources.DeviceConnectionError;
                return false;
            }

            _lastError = BitConverter.ToInt32(data, 0);
            if (_lastError != 0)
            {
                parameter.Error = $"{Resources.DeviceConnectionError} ({_lastError})";
                return false;
            }

            parameter.Error = null;
            answer = data.Skip(ErrorCodeSize).ToArray();
            return true;
        }
    }
}
