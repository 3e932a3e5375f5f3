// Stand-in for a programmable relay on Ethernet: a Modbus TCP slave on 127.0.0.1 that keeps
// holding registers (functions 3 and 16). Its name, firmware version and serial number stand as
// text at 0xF000, 0xF010 and 0xF084, 16 registers each. A file is written to a register as
// blocks (number, the top bit set on the last one, byte count, bytes) and read back by writing
// the number of the wanted block there first; file 1 is the one the program reads to check the
// device password. File 1 is kept encrypted with the password of the relay, the empty one while
// it has none (DES, its key and vector the halves of the MD5 of the password in code page 1251),
// so a wrong password fails to decrypt it. A password is set by writing it as file 16, encrypted
// with the password that the relay has; a file 16 that does not decrypt is refused.
// The user program written as file 0xFFF0, decrypted as file 16 is (or as written, when it does
// not decrypt), is the code that its online debugging serves; the firmware written as file 0x90
// runs once the reboot (file 0xDEAD) comes, and the relay then shows the version that the
// decrypted firmware begins with.
// The clock of time container 30: the seconds since 1.1.2000 of local time at ClockRegister
// (4 registers), a new time at ClockWriteRegister (8 registers) that 1 written to
// ClockTriggerRegister sets, the time zone in minutes at ClockZoneRegister (2 registers).
// Function 0x41 is the online debugging of the relay (OnlineDebugSide); a relay made Silent
// answers nothing. The frames of the loader (SerialRelay) come on the same port, each whole in one
// write, told from Modbus TCP, whose third and fourth bytes are 0 and whose fifth and sixth count
// the bytes that follow up to the end or to the next frame of Modbus TCP (requests that came while
// the relay did not answer wait in a row); the relay's loader (LoaderSide) answers them, as on the
// serial line, and a request of Modbus leaves the loader.
namespace RelayStandIn
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Security.Cryptography;
    using System.Text;
    using System.Threading;

    public sealed class ModbusTcpRelay : IDisposable
    {
        private const ushort LastBlockFlag = 0x8000;
        private const int BlockSize = 242;
        private static readonly Encoding TextEncoding = Encoding.GetEncoding(1251);

        private readonly TcpListener _listener;
        private readonly Dictionary<ushort, ushort> _registers = new Dictionary<ushort, ushort>();
        private readonly Dictionary<ushort, List<byte>> _incomingFiles = new Dictionary<ushort, List<byte>>();
        private readonly object _lock = new object();

        /// <param name="port">The port on 127.0.0.1; 0 takes a free one.</param>
        public ModbusTcpRelay(int port, string dev, string version, string serialNumber)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            WriteText(0xF000, dev);
            WriteText(0xF010, version);
            WriteText(0xF084, serialNumber);
            Loader = new LoaderSide(this, dev, version);
            _checkFile = TextEncoding.GetBytes(dev);
            Files[1] = Crypt(_checkFile, Password, true);
            _clockSet = DateTime.Now;
            SetRegisters(ClockZoneRegister, ToRegisters(BitConverter.GetBytes((int)TimeZoneInfo.Local.BaseUtcOffset.TotalMinutes).Reverse().ToArray()));
        }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        /// <summary>
        /// Files the program has written, by their register.
        /// </summary>
        public Dictionary<ushort, byte[]> Files { get; } = new Dictionary<ushort, byte[]>();

        /// <summary>
        /// The online debugging of the relay (function 0x41).
        /// </summary>
        public OnlineDebugSide OnlineDebug { get; } = new OnlineDebugSide();

        /// <summary>
        /// The loader of the relay, which the frames of the loader reach.
        /// </summary>
        public LoaderSide Loader { get; }

        /// <summary>
        /// How many times the program has read the relay's name, as its poll does.
        /// </summary>
        public int NameReads { get; private set; }

        /// <summary>
        /// While set, the relay reads the requests and answers none, as a relay that was switched off.
        /// </summary>
        public bool Silent { get; set; }

        public void Start()
        {
            _listener.Start();
            // Own threads, as a relay does not wait for the program's thread pool to answer in time.
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            _listener.Stop();
        }

        private void Accept()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = _listener.AcceptTcpClient();
                }
                catch (Exception ex) when (ex is ObjectDisposedException || ex is SocketException)
                {
                    return;
                }

                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                var stream = client.GetStream();
                try
                {
                    while (true)
                    {
                        var header = ReadBytes(stream, 6);
                        if (!IsModbus(client, header))
                        {
                            var request = new List<byte>(header);
                            while (request[request.Count - 1] != SerialRelay.EndByte)
                                request.AddRange(ReadBytes(stream, 1));
                            byte[] parameter;
                            lock (_lock)
                                parameter = SerialRelay.Pack(AnswerParameter(SerialRelay.Unpack(request.ToArray())));
                            if (!Silent)
                                stream.Write(parameter, 0, parameter.Length);
                            continue;
                        }
                        var frame = ReadBytes(stream, header[4] << 8 | header[5]);
                        if (Silent)
                            continue;
                        byte[] answer;
                        lock (_lock)
                        {
                            Loader.Leave();
                            answer = Answer(frame);
                        }
                        var reply = new byte[6 + answer.Length];
                        Array.Copy(header, reply, 4);
                        reply[4] = (byte)(answer.Length >> 8);
                        reply[5] = (byte)answer.Length;
                        Array.Copy(answer, 0, reply, 6, answer.Length);
                        stream.Write(reply, 0, reply.Length);
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        internal byte[] Answer(byte[] frame)
        {
            var unit = frame[0];
            var function = frame[1];
            if (function == 0x41)
                return OnlineDebug.Answer(frame);
            var address = (ushort)(frame[2] << 8 | frame[3]);
            var count = frame[4] << 8 | frame[5];
            switch (function)
            {
                case 3:
                    var data = new List<byte> { unit, function, (byte)(count * 2) };
                    for (var i = 0; i < count; i++)
                    {
                        var value = Read((ushort)(address + i));
                        data.Add((byte)(value >> 8));
                        data.Add((byte)value);
                    }
                    return data.ToArray();
                case 16:
                    var values = Enumerable.Range(0, count).Select(i => (ushort)(frame[7 + i * 2] << 8 | frame[8 + i * 2])).ToArray();
                    if (!Write(address, values))
                        return new byte[] { unit, (byte)(function | 0x80), 2 };
                    return new[] { unit, function, frame[2], frame[3], frame[4], frame[5] };
                default:
                    return new byte[] { unit, (byte)(function | 0x80), 1 };
            }
        }

        /// <summary>
        /// The loader's answer to the data of a frame; null, a frame that does not check out.
        /// </summary>
        private byte[] AnswerParameter(byte[] data) => data == null ? SerialRelay.Status(SerialRelay.UnknownParameter) : Loader.Answer(data);

        private ushort Read(ushort address)
        {
            if (address == 0xF000)
                NameReads++;
            if (address >= ClockRegister && address < ClockRegister + 4)
                return ToRegisters(BitConverter.GetBytes((ulong)(_clockSet.AddSeconds(_clockRunning.Elapsed.TotalSeconds) - ClockEpoch).TotalSeconds).Reverse().ToArray())[address - ClockRegister];
            return _registers.TryGetValue(address, out var value) ? value : (ushort)0;
        }

        /// <summary>
        /// One register asks for a block of the file at the address; more registers are a block
        /// of a file being written, or plain values. False when a missing block is asked for.
        /// </summary>
        private bool Write(ushort address, ushort[] values)
        {
            if (values.Length == 1 && Files.TryGetValue(address, out var file))
            {
                var number = values[0];
                var block = file.Skip(number * BlockSize).Take(BlockSize).ToArray();
                if (number > 0 && block.Length == 0)
                    return false;
                var last = (number + 1) * BlockSize >= file.Length;
                SetRegisters(address, new[] { (ushort)(number | (last ? LastBlockFlag : 0)), (ushort)block.Length }
                    .Concat(ToRegisters(block)).ToArray());
                return true;
            }

            if (values.Length >= 2 && values[1] <= (values.Length - 2) * 2)
            {
                var number = values[0] & ~LastBlockFlag;
                if (number == 0)
                    _incomingFiles[address] = new List<byte>();
                if (_incomingFiles.TryGetValue(address, out var incoming))
                {
                    incoming.AddRange(values.Skip(2).SelectMany(item => new[] { (byte)(item >> 8), (byte)item }).Take(values[1]));
                    if ((values[0] & LastBlockFlag) != 0)
                    {
                        Files[address] = incoming.ToArray();
                        _incomingFiles.Remove(address);
                        if (address == PasswordFile && !SetPassword(Files[address]))
                            return false;
                        if (address == ProgramFile)
                            OnlineDebug.Program = Plain(Files[address]);
                        if (address == RebootFile && Files.TryGetValue(FirmwareFile, out var firmware))
                            WriteText(0xF010, TextEncoding.GetString(Plain(firmware).TakeWhile(item => item != 0).ToArray()));
                    }
                }
            }

            if (address == ClockTriggerRegister && values[0] == 1)
            {
                _clockSet = ClockEpoch.AddSeconds(Enumerable.Range(0, 4).Aggregate(0UL, (value, i) => value << 16 | Read((ushort)(ClockWriteRegister + i))));
                _clockRunning.Restart();
            }

            SetRegisters(address, values);
            return true;
        }

        private void SetRegisters(ushort address, ushort[] values)
        {
            for (var i = 0; i < values.Length; i++)
                _registers[(ushort)(address + i)] = values[i];
        }

        internal void WriteText(ushort address, string text, int size = 32)
        {
            var bytes = TextEncoding.GetBytes(text).Take(size).ToArray();
            SetRegisters(address, ToRegisters(bytes.Concat(new byte[size - bytes.Length]).ToArray()));
        }

        private static ushort[] ToRegisters(byte[] bytes)
        {
            var padded = bytes.Length % 2 == 0 ? bytes : bytes.Concat(new byte[1]).ToArray();
            return Enumerable.Range(0, padded.Length / 2).Select(i => (ushort)(padded[i * 2] << 8 | padded[i * 2 + 1])).ToArray();
        }

        /// <summary>
        /// The bytes that came after the header are the rest of its Modbus TCP frame, or that and
        /// whole frames behind it, which wait while the relay does not answer.
        /// </summary>
        private static bool IsModbus(TcpClient client, byte[] header)
        {
            var queued = new byte[client.Available];
            if (queued.Length > 0)
                client.Client.Receive(queued, SocketFlags.Peek);
            var end = header[4] << 8 | header[5];
            while (end + 6 <= queued.Length && queued[end + 2] == 0 && queued[end + 3] == 0)
                end += 6 + (queued[end + 4] << 8 | queued[end + 5]);
            return header[2] == 0 && header[3] == 0 && end == queued.Length;
        }

        private static byte[] ReadBytes(Stream stream, int count)
        {
            var buffer = new byte[count];
            var offset = 0;
            while (offset < count)
            {
                var read = stream.Read(buffer, offset, count - offset);
                if (read == 0)
                    throw new IOException("closed");
                offset += read;
            }
            return buffer;
        }

        public const ushort PasswordFile = 16;
        public const ushort FirmwareFile = 0x90;
        public const ushort ProgramFile = 0xFFF0;
        public const ushort RebootFile = 0xDEAD;
        public const ushort ClockRegister = 0xE000;
        public const ushort ClockWriteRegister = 0xE004;
        public const ushort ClockZoneRegister = 0xE00C;
        public const ushort ClockTriggerRegister = 0xE00E;
        private static readonly DateTime ClockEpoch = new DateTime(2000, 1, 1);

        private readonly byte[] _checkFile;
        private readonly System.Diagnostics.Stopwatch _clockRunning = System.Diagnostics.Stopwatch.StartNew();
        private DateTime _clockSet;

        /// <summary>
        /// The password of the relay; empty when it has none.
        /// </summary>
        public string Password { get; private set; } = string.Empty;

        /// <summary>
        /// The local time of the relay's clock and its time zone in minutes.
        /// </summary>
        public DateTime ClockTime
        {
            get { lock (_lock) return _clockSet.AddSeconds(_clockRunning.Elapsed.TotalSeconds); }
            set
            {
                lock (_lock)
                {
                    _clockSet = value;
                    _clockRunning.Restart();
                }
            }
        }

        public int ClockZoneMinutes
        {
            get { lock (_lock) return Read(ClockZoneRegister) << 16 | Read(ClockZoneRegister + 1); }
        }

        /// <summary>
        /// False, and the password kept, when the file does not decrypt with the relay's password.
        /// </summary>
        private bool SetPassword(byte[] file)
        {
            byte[] password;
            try
            {
                password = Crypt(file, Password, false);
            }
            catch (Exception ex) when (ex is CryptographicException || ex is ArgumentException)
            {
                // Under Mono a file of no whole DES blocks fails with ArgumentException.
                return false;
            }

            Password = TextEncoding.GetString(password);
            Files[1] = Crypt(_checkFile, Password, true);
            return true;
        }

        /// <summary>
        /// The file decrypted with the relay's password; one written without a password as it is.
        /// </summary>
        private byte[] Plain(byte[] file)
        {
            try
            {
                return Crypt(file, Password, false);
            }
            catch (Exception ex) when (ex is CryptographicException || ex is ArgumentException)
            {
                return file;
            }
        }

        internal static byte[] Crypt(byte[] data, string password, bool encrypt)
        {
            using (var md5 = MD5.Create())
            using (var des = DES.Create())
            {
                var hash = md5.ComputeHash(TextEncoding.GetBytes(password));
                var transform = encrypt ? des.CreateEncryptor(hash.Take(8).ToArray(), hash.Skip(8).Take(8).ToArray())
                    : des.CreateDecryptor(hash.Take(8).ToArray(), hash.Skip(8).Take(8).ToArray());
                using (transform)
                    return transform.TransformFinalBlock(data, 0, data.Length);
            }
        }
    }
}
