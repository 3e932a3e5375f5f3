// Stand-in for a programmable relay on the serial line: it opens a pseudo-terminal pair and
// answers on the master end what the program sends to the slave end (PortName), which the program
// opens as its serial port (with the relay's cable, stubs/SerialCable, preloaded). Two protocols
// share the line:
// - Modbus RTU (the unit address, the PDU and its CRC-16, low byte first): functions 3 and 16 on the
//   registers and files of the relay's Modbus side (ModbusTcpRelay: name, version, serial number),
//   where a module in a slot has its version and name (4 registers each) at 6016 and 6024 for slot 1,
//   6048 and 6056 for slot 2; 0x41, the online debugging; 0x2B, the tunnel to the loader of a module
//   (MEI 1, the length, the package number, a loader frame), answered with the package number and
//   the loader's status, for the slot that "loadModuleFirmwareN" written as file 20480 (encrypted
//   as the relay's files are) names; the module keeps the records of that load and, after the last
//   package (number 0), runs the firmware and shows its version, the text that it begins with.
// - The frames of the loader: the data and its CRC-16, low byte first, 0x55 and 0x5A sent as 0x5A
//   and the byte XOR 0x20, and 0x55 at the end; the relay's loader (LoaderSide) answers the data,
//   and any request of Modbus leaves it.
// A relay with analog inputs and outputs (AnalogChannels, as the device descriptions count them)
// holds the parameters of each, indexed by the channel from 0: an input's mode in.m (0 analog), its
// sensor in.t (11 current), filter in.fd, resistor in.rs, the raw value in.raw that it measures
// (0 until the signal at its terminals is given, Measure) and the coefficients in.k and in.b; an
// output's type POU (1 voltage), the value out.v that it gives and its coefficients out.k and out.b.
// The relay keeps what it is written: the parameters of its loader (the clock's correction CCAL,
// calibration coefficients), the firmware of its modules. A relay made Silent answers nothing.
namespace RelayStandIn
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Threading;

    public sealed class SerialRelay : IDisposable
    {
        internal const byte EndByte = 0x55;
        private const byte EscapeByte = 0x5A;
        internal const uint UnknownParameter = 40;
        private const uint RecordRefused = 1;
        private const ushort ModuleCommandFile = 20480;
        private static readonly Encoding TextEncoding = Encoding.GetEncoding(1251);
        private static readonly Dictionary<string, (int Inputs, int Outputs)> AnalogChannels = new Dictionary<string, (int, int)>(StringComparer.OrdinalIgnoreCase)
        {
            ["pr102.24.2.2"] = (4, 2),
            ["pr200.230.3"] = (4, 2),
            ["pr200.230.5"] = (4, 2),
            ["pr200.24.3"] = (4, 2),
            ["pr200.24.5"] = (4, 2),
        };
        private static readonly (string Name, string Value)[] AnalogInputParameters =
            { ("in.m", "0"), ("in.t", "11"), ("in.fd", "1"), ("in.rs", "0"), ("in.raw", "0"), ("in.k", "1"), ("in.b", "0") };
        private static readonly (string Name, string Value)[] AnalogOutputParameters =
            { ("POU", "1"), ("out.v", "0"), ("out.k", "1"), ("out.b", "0") };

        private readonly int _master;
        private readonly int _slave;
        private readonly object _lock = new object();
        private volatile bool _disposed;

        public SerialRelay(string dev, string version, string serialNumber, ushort loaderDeviceVersion, ushort loaderVersion)
        {
            Modbus = new ModbusTcpRelay(0, dev, version, serialNumber);
            Modbus.Loader.LoaderDeviceVersion = loaderDeviceVersion;
            Modbus.Loader.LoaderVersion = loaderVersion;
            AnalogChannels.TryGetValue(dev, out var analog);
            AnalogInputCount = analog.Inputs;
            for (var channel = 0; channel < analog.Inputs; channel++)
                foreach (var parameter in AnalogInputParameters)
                    SetParameter(parameter.Name, parameter.Value, channel);
            for (var channel = 0; channel < analog.Outputs; channel++)
                foreach (var parameter in AnalogOutputParameters)
                    SetParameter(parameter.Name, parameter.Value, channel);
            _master = posix_openpt(OpenReadWrite | OpenNoControllingTerminal);
            if (_master < 0 || grantpt(_master) != 0 || unlockpt(_master) != 0)
                throw new InvalidOperationException("No pseudo-terminal: " + Marshal.GetLastWin32Error());
            var name = new StringBuilder(256);
            ptsname_r(_master, name, name.Capacity);
            PortName = name.ToString();
            // The relay holds the slave end open too, so that the line stays up while the program has
            // its port closed; raw, as the program's port sets it.
            _slave = open(PortName, OpenReadWrite | OpenNoControllingTerminal);
            var settings = new byte[256];
            tcgetattr(_slave, settings);
            cfmakeraw(settings);
            tcsetattr(_slave, 0, settings);
        }

        /// <summary>
        /// The slave end of the pseudo-terminal, the serial port that the program opens.
        /// </summary>
        public string PortName { get; }

        /// <summary>
        /// The relay's Modbus side: its registers, files and online debugging.
        /// </summary>
        public ModbusTcpRelay Modbus { get; }

        public OnlineDebugSide OnlineDebug => Modbus.OnlineDebug;

        public int AnalogInputCount { get; }

        public SortedDictionary<int, byte[]> Program => Modbus.Loader.Program;

        public SortedDictionary<int, byte[]> Firmware => Modbus.Loader.Firmware;

        /// <summary>
        /// The records of firmware tunnelled to the module in each slot.
        /// </summary>
        public Dictionary<int, List<byte[]>> ModuleFirmware { get; } = new Dictionary<int, List<byte[]>>();

        public int LoadCount => Modbus.Loader.LoadCount;

        /// <summary>
        /// How many times the relay was asked its name over Modbus, as the program's poll asks it.
        /// </summary>
        public int NameReads { get; private set; }

        /// <summary>
        /// While set, the relay reads the requests and answers none, as a relay that was switched off.
        /// </summary>
        public bool Silent { get; set; }

        public DateTime ClockTime => Modbus.ClockTime;

        public void Start()
        {
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>
        /// A module in the slot (1 or 2): its name and version where the relay shows them.
        /// </summary>
        public void PutModule(int slot, string dev, string version)
        {
            var address = (ushort)(6016 + (slot - 1) * 32);
            Modbus.WriteText(address, version, 8);
            Modbus.WriteText((ushort)(address + 8), dev, 8);
        }

        public string GetParameter(string name, int index = -1)
        {
            lock (_lock)
                return Modbus.Loader.GetParameter(name, index);
        }

        public void SetParameter(string name, string value, int index = -1)
        {
            lock (_lock)
                Modbus.Loader.SetParameter(name, value, index);
        }

        /// <summary>
        /// A line given to the relay while it runs: the number of an analog input (1 for the first)
        /// and the raw value that the signal at its terminals gives it now (in.raw), e.g. "1 105";
        /// false for any other line, which sets nothing.
        /// </summary>
        public bool Measure(string line)
        {
            var items = (line ?? string.Empty).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (items.Length != 2 || !int.TryParse(items[0], out var input) || input < 1 || input > AnalogInputCount
                || !float.TryParse(items[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var raw))
                return false;
            SetParameter("in.raw", raw.ToString(CultureInfo.InvariantCulture), input - 1);
            return true;
        }

        public void Dispose()
        {
            _disposed = true;
            close(_slave);
            close(_master);
        }

        private void Serve()
        {
            var line = new List<byte>();
            var buffer = new byte[4096];
            var poll = new PollFd { Fd = _master, Events = PollIn };
            while (!_disposed)
            {
                if (poll_(ref poll, 1, 100) <= 0)
                {
                    // A line quiet this long holds no request that is still coming.
                    line.Clear();
                    continue;
                }
                var count = read(_master, buffer, buffer.Length);
                if (count <= 0)
                {
                    Thread.Sleep(10);
                    continue;
                }
                line.AddRange(buffer.Take(count));
                var answer = Answer(line.ToArray());
                if (answer == null)
                    continue;
                line.Clear();
                if (!Silent && answer.Length > 0)
                    write(_master, answer, answer.Length);
            }
        }

        /// <summary>
        /// The answer to a whole request, empty where none is due; null while the request is not whole.
        /// </summary>
        private byte[] Answer(byte[] request)
        {
            if (request[request.Length - 1] == EndByte && Unpack(request) is byte[] data)
            {
                byte[] answer;
                lock (_lock)
                    answer = Modbus.Loader.Answer(data);
                return Pack(answer);
            }

            if (request.Length < 4 || Crc16(request.Take(request.Length - 2)) != (request[request.Length - 2] | request[request.Length - 1] << 8))
                return null;
            var frame = request.Take(request.Length - 2).ToArray();
            lock (_lock)
            {
                Modbus.Loader.Leave();
                if (frame[1] == 0x2B)
                    return AppendCrc(Tunnel(frame));
                if (frame[1] == 3 && (frame[2] << 8 | frame[3]) == 0xF000)
                    NameReads++;
                var answer = Modbus.Answer(frame);
                if (frame[1] == 16 && (frame[2] << 8 | frame[3]) == ModuleCommandFile && Modbus.Files.TryGetValue(ModuleCommandFile, out var command))
                {
                    _moduleSlot = TextEncoding.GetString(ModbusTcpRelay.Crypt(command, Modbus.Password, false)).Last() - '0';
                    ModuleFirmware[_moduleSlot] = new List<byte[]>();
                    Modbus.Files.Remove(ModuleCommandFile);
                }
                return AppendCrc(answer);
            }
        }

        private int _moduleSlot;

        private byte[] Tunnel(byte[] frame)
        {
            var data = Unpack(frame.Skip(6).ToArray());
            uint status = RecordRefused;
            if (data != null && ModuleFirmware.TryGetValue(_moduleSlot, out var records))
            {
                records.Add(data);
                status = 0;
                if ((frame[4] << 8 | frame[5]) == 0)
                    Modbus.WriteText((ushort)(6016 + (_moduleSlot - 1) * 32),
                        TextEncoding.GetString(records[0].Skip(14).Take(records[0][0] * 8).TakeWhile(item => item != 0).ToArray()), 8);
            }
            return new[] { frame[0], frame[1], (byte)1, frame[4], frame[5] }.Concat(BitConverter.GetBytes(status)).ToArray();
        }

        internal static byte[] Status(uint status) => BitConverter.GetBytes(status);

        internal static (ushort, ushort) Key(string name, int index) =>
            (Crc16(Encoding.ASCII.GetBytes(name)), index < 0 ? ushort.MaxValue : (ushort)index);

        internal static byte[] Pack(byte[] data)
        {
            var crc = Crc16(data);
            var frame = new List<byte>();
            foreach (var item in data.Concat(new[] { (byte)crc, (byte)(crc >> 8) }))
            {
                if (item == EndByte || item == EscapeByte)
                    frame.AddRange(new[] { EscapeByte, (byte)(item ^ 0x20) });
                else
                    frame.Add(item);
            }
            frame.Add(EndByte);
            return frame.ToArray();
        }

        /// <summary>
        /// The data of a whole loader frame; null when it is not one.
        /// </summary>
        internal static byte[] Unpack(byte[] frame)
        {
            var content = new List<byte>();
            for (var i = 0; i < frame.Length - 1; i++)
            {
                if (frame[i] == EndByte)
                    return null;
                content.Add(frame[i] == EscapeByte && i + 1 < frame.Length - 1 ? (byte)(frame[++i] ^ 0x20) : frame[i]);
            }
            if (frame.Length == 0 || frame[frame.Length - 1] != EndByte || content.Count < 2)
                return null;
            var data = content.Take(content.Count - 2).ToArray();
            return Crc16(data) == (content[content.Count - 2] | content[content.Count - 1] << 8) ? data : null;
        }

        private static byte[] AppendCrc(byte[] frame)
        {
            var crc = Crc16(frame);
            return frame.Concat(new[] { (byte)crc, (byte)(crc >> 8) }).ToArray();
        }

        private static ushort Crc16(IEnumerable<byte> data)
        {
            ushort crc = 0xFFFF;
            foreach (var item in data)
            {
                crc ^= item;
                for (var bit = 0; bit < 8; bit++)
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
            }
            return crc;
        }

        private const int OpenReadWrite = 2;
        private const int OpenNoControllingTerminal = 0x100;
        private const short PollIn = 1;

        [StructLayout(LayoutKind.Sequential)]
        private struct PollFd
        {
            public int Fd;
            public short Events;
            public short Revents;
        }

        [DllImport("libc", SetLastError = true)]
        private static extern int posix_openpt(int flags);

        [DllImport("libc")]
        private static extern int grantpt(int fd);

        [DllImport("libc")]
        private static extern int unlockpt(int fd);

        [DllImport("libc")]
        private static extern int ptsname_r(int fd, StringBuilder name, int length);

        [DllImport("libc")]
        private static extern int open(string path, int flags);

        [DllImport("libc")]
        private static extern int close(int fd);

        [DllImport("libc")]
        private static extern int tcgetattr(int fd, byte[] settings);

        [DllImport("libc")]
        private static extern void cfmakeraw(byte[] settings);

        [DllImport("libc")]
        private static extern int tcsetattr(int fd, int when, byte[] settings);

        [DllImport("libc")]
        private static extern int read(int fd, byte[] buffer, int count);

        [DllImport("libc")]
        private static extern int write(int fd, byte[] buffer, int count);

        [DllImport("libc", EntryPoint = "poll")]
        private static extern int poll_(ref PollFd fds, int count, int timeout);
    }
}
