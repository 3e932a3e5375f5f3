// Stand-in for the loader of a programmable relay of Series 200, which answers the data of the
// frames of the loader (SerialRelay packs and unpacks them) on the serial line (SerialRelay) and on
// the relay's own TCP connections (ModbusTcpRelay). A named parameter is read (1) or written (2) as
// the relay's address, the command, the CRC-16 of the name in ASCII and the index (0xFFFF without
// one), 2 bytes each low first, and the value as text in code page 1251; answered with a status of
// 4 bytes (0 when accepted) and the value; one the relay does not have is refused with status 40.
// LOAD starts the loader, which then takes records until something else comes: the block count L,
// the type (1 the user program, any other firmware), the address (4 bytes), 8 bytes of chain, L
// blocks of 8 bytes and the complement of their Fletcher-32 (high byte first) begun from the loader
// device version and the loader version; a record that does not check out is refused with status 1,
// the loader device version and the loader version (2 bytes each).
// The relay keeps what it is written: parameters (the clock RTC, that of the relay's Modbus side, as
// the text of its local time), the program image (each program written in place of the last) and
// firmware by address. When the loader is left, the relay runs what came: the user program, whose
// code the online debugging knows (the image less the erased bytes, 0xFF, that fill its last block),
// and firmware, whose version (VER, and the version of the Modbus side) is the text that the
// firmware begins with.
namespace RelayStandIn
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text;

    public sealed class LoaderSide
    {
        private const uint RecordRefused = 1;
        private static readonly Encoding TextEncoding = Encoding.GetEncoding(1251);

        private readonly ModbusTcpRelay _relay;
        private readonly Dictionary<(ushort Hash, ushort Index), string> _parameters = new Dictionary<(ushort, ushort), string>();
        private bool _loading;
        private bool _firmwareCame;
        private bool _programCame;

        public LoaderSide(ModbusTcpRelay relay, string dev, string version)
        {
            _relay = relay;
            SetParameter("DEV", dev);
            SetParameter("VER", version);
            SetParameter("CCAL", "0");
        }

        /// <summary>
        /// The loader's versions, as the device description of a PR200-24.2 names them by default.
        /// </summary>
        public ushort LoaderDeviceVersion { get; set; } = 8770;

        public ushort LoaderVersion { get; set; } = 1;

        /// <summary>
        /// The user program that the loader was written, by address.
        /// </summary>
        public SortedDictionary<int, byte[]> Program { get; } = new SortedDictionary<int, byte[]>();

        /// <summary>
        /// The relay's firmware that the loader was written, by address.
        /// </summary>
        public SortedDictionary<int, byte[]> Firmware { get; } = new SortedDictionary<int, byte[]>();

        public int LoadCount { get; private set; }

        public string GetParameter(string name, int index = -1) =>
            _parameters.TryGetValue(SerialRelay.Key(name, index), out var value) ? value : null;

        public void SetParameter(string name, string value, int index = -1) =>
            _parameters[SerialRelay.Key(name, index)] = value;

        /// <summary>
        /// The answer to the data of a frame of the loader.
        /// </summary>
        public byte[] Answer(byte[] data)
        {
            if (_loading && data.Length >= 18 && data.Length == 18 + data[0] * 8)
                return Record(data);
            Leave();
            if (data.Length < 6 || (data[1] != 1 && data[1] != 2))
                return SerialRelay.Status(SerialRelay.UnknownParameter);
            var key = ((ushort)(data[2] | data[3] << 8), (ushort)(data[4] | data[5] << 8));
            if (data[1] == 2)
            {
                var value = TextEncoding.GetString(data, 6, data.Length - 6);
                if (key == SerialRelay.Key("LOAD", -1))
                {
                    _loading = true;
                    LoadCount++;
                }
                else if (key == SerialRelay.Key("RTC", -1))
                {
                    if (!DateTime.TryParse(value, CultureInfo.CurrentCulture, DateTimeStyles.None, out var time))
                        return SerialRelay.Status(SerialRelay.UnknownParameter);
                    _relay.ClockTime = time;
                }
                _parameters[key] = value;
                return SerialRelay.Status(0);
            }

            if (key == SerialRelay.Key("RTC", -1))
                return SerialRelay.Status(0).Concat(TextEncoding.GetBytes(_relay.ClockTime.ToString())).ToArray();
            return _parameters.TryGetValue(key, out var text) ? SerialRelay.Status(0).Concat(TextEncoding.GetBytes(text)).ToArray()
                : SerialRelay.Status(SerialRelay.UnknownParameter);
        }

        /// <summary>
        /// Leaves the loader: the relay runs what came.
        /// </summary>
        public void Leave()
        {
            if (_loading && _firmwareCame && Firmware.Count > 0)
            {
                var version = TextEncoding.GetString(Firmware.First().Value.TakeWhile(item => item != 0).ToArray());
                SetParameter("VER", version);
                _relay.WriteText(0xF010, version);
            }
            if (_loading && _programCame)
                _relay.OnlineDebug.Program = Program.Values.SelectMany(item => item).Reverse().SkipWhile(item => item == 0xFF).Reverse().ToArray();
            _loading = _firmwareCame = _programCame = false;
        }

        private byte[] Record(byte[] data)
        {
            var checksum = Fletcher32((uint)(LoaderDeviceVersion << 16 | LoaderVersion), data.Take(data.Length - 4));
            var written = (uint)(data[data.Length - 4] << 24 | data[data.Length - 3] << 16 | data[data.Length - 2] << 8 | data[data.Length - 1]);
            if (~checksum != written)
                return SerialRelay.Status(RecordRefused).Concat(BitConverter.GetBytes(LoaderDeviceVersion)).Concat(BitConverter.GetBytes(LoaderVersion)).ToArray();
            if (data[1] == 1 && !_programCame)
                Program.Clear();
            (data[1] == 1 ? Program : Firmware)[BitConverter.ToInt32(data, 2)] = data.Skip(14).Take(data[0] * 8).ToArray();
            _firmwareCame |= data[1] != 1;
            _programCame |= data[1] == 1;
            return SerialRelay.Status(0);
        }

        private static uint Fletcher32(uint checksum, IEnumerable<byte> data)
        {
            uint sum1 = checksum & 0xFFFF, sum2 = checksum >> 16;
            foreach (var item in data)
            {
                sum1 = (sum1 + item) % 0xFFFF;
                sum2 = (sum2 + sum1) % 0xFFFF;
            }
            return sum2 << 16 | sum1;
        }
    }
}
