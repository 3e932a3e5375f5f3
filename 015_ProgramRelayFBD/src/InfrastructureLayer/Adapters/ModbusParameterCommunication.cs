/*
 * Reads and writes one device parameter over Modbus. A parameter is addressed by its start
 * register and typed by a CLR type. For each call the device supplies a master and a connection.
 * Raw register bytes are turned into a typed value through _toConverters, and values are turned
 * back into bytes through _fromConverters. Reads of an unknown type fall back to a hex string, but
 * writes of an unknown type throw.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using Modbus.Device;
using Jalmenex.MxProtocolCommon.DataConverters;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using StringConverter = Jalmenex.MxProtocolCommon.DataConverters.StringConverter;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    internal class ModbusParameterCommunication : IModbusParameterCommunication
    {
        private readonly Device _device;

        /// <summary>
        /// Byte-to-value decoders keyed by parameter type. Each decoder sizes its converter from
        /// the length of the received data, not from the declared type.
        /// </summary>
        private readonly IDictionary<Type, Func<byte[], object>> _toConverters =
            new Dictionary<Type, Func<byte[], object>>
            {
                { typeof(uint), data => new UnsignedConverter(data.Length).Convert(data) },
                { typeof(ushort), data => new UnsignedConverter(data.Length).Convert(data) },
                { typeof(byte), data => new UnsignedConverter(data.Length).Convert(data) },
                { typeof(int), data => new SignedConverter(data.Length).Convert(data) },
                { typeof(short), data => new SignedConverter(data.Length).Convert(data) },
                { typeof(long), data => new SignedConverter(data.Length).Convert(data) },
                { typeof(float), data => new FloatConverter(data.Length).Convert(data) },
                { typeof(string), data => new StringConverter(data.Length).Convert(data) }
            };

        /// <summary>
        /// Value-to-byte encoders keyed by parameter type. Integer entries first narrow the value
        /// to the requested size and then encode it with that size. The float entry always uses 4
        /// bytes. The string entry ignores the size and uses the length of the value's text.
        /// </summary>
        private readonly IDictionary<Type, Func<object, int, byte[]>> _fromConverters =
            new Dictionary<Type, Func<object, int, byte[]>>
            {
                { typeof(uint), (value, size) => new UnsignedConverter(size).ConvertBack(ConvertToUlong(value, size)) },
                { typeof(ushort), (value, size) => new UnsignedConverter(size).ConvertBack(ConvertToUlong(value, size)) },
                { typeof(byte), (value, size) => new UnsignedConverter(size).ConvertBack(ConvertToUlong(value, size)) },
                { typeof(int), (value, size) => new SignedConverter(size).ConvertBack(ConvertToLong(value, size)) },
                { typeof(short), (value, size) => new SignedConverter(size).ConvertBack(ConvertToLong(value, size)) },
                { typeof(long), (value, size) => new SignedConverter(size).ConvertBack(ConvertToLong(value, size)) },
                { typeof(float), (value, _) => new FloatConverter(4).ConvertBack(Convert.ToSingle(value)) },
                { typeof(string), (value, _) => new StringConverter(value.ToString().Length).ConvertBack(value.ToString()) }
            };

        public ModbusParameterCommunication(Device device)
        {
            _device = device ?? throw new ArgumentNullException(nameof(device));
        }

        /// <summary>
        /// Each register holds two bytes, so an odd byte length is rounded up: dataLength 5 gives
        /// 5/2+1 = 3 registers, and 4 gives 2.
        /// </summary>
        public async Task<object> ReadParameter(ushort address, int dataLength, Type parameterType, CancellationToken token = default)
        {
            //  по одному параметру - два байта
            var numberOfPoints = (ushort)((dataLength % 2 == 1) ? dataLength / 2 + 1 : dataLength / 2);
            var master = _device.InitilializeModbusMaster();
            byte[] data = await _device.CreateModbusConnection().ReadParameter(master, address, numberOfPoints, token);
            // For a type with no decoder, the raw bytes come back as a dash-separated hex string
            // such as "01-0A".
            return _toConverters.ContainsKey(parameterType) ? _toConverters[parameterType](data) : BitConverter.ToString(data);
        }

        public async Task WriteParameter(ushort address, object value, Type type, int typeSize, CancellationToken token = default)
        {
            // Only the eight types in _fromConverters can be written; any other type throws before
            // the device is touched.
            if (!_fromConverters.TryGetValue(type, out Func<object, int, byte[]> function))
            {
                throw new NotSupportedException();
            }

            IModbusMaster master = _device.InitilializeModbusMaster();
            await _device.CreateModbusConnection().WriteParameter(function(value, typeSize), master, address, token);
        }

        /// <summary>
        /// Parses the value with the TypeConverter of the unsigned type matching the size: 4 gives
        /// uint, 2 gives ushort, 1 gives byte. Any other size, such as 8 for a ulong-sized field,
        /// throws NotSupportedException. A value outside the chosen type's range, such as 300 with
        /// size 1, fails in the converter.
        /// </summary>
        private static ulong ConvertToUlong(object value, int size)
        {
            return size switch
            {
                4 => (uint)TypeDescriptor.GetConverter(typeof(uint)).ConvertFrom(value),
                2 => (ushort)TypeDescriptor.GetConverter(typeof(ushort)).ConvertFrom(value),
                1 => (byte)TypeDescriptor.GetConverter(typeof(byte)).ConvertFrom(value),
                _ => throw new NotSupportedException(),
            };
        }

        /// <summary>
        /// Same as ConvertToUlong but signed, so size 1 uses sbyte (-128..127). Widening the result
        /// to long keeps the sign, so -1 stays -1.
        /// </summary>
        private static long ConvertToLong(object value, int size)
        {
            return (size) switch
            {
                4 => (int)TypeDescriptor.GetConverter(typeof(int)).ConvertFrom(value),
                2 => (short)TypeDescriptor.GetConverter(typeof(short)).ConvertFrom(value),
                1 => (sbyte)TypeDescriptor.GetConverter(typeof(sbyte)).ConvertFrom(value),
                _ => throw new NotSupportedException(),
            };
        }
    }
}
