using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Jalmenex.ExternalInterfaces;
using Jalmenex.MxProtocolCommon.Connections;
using Jalmenex.MxProtocolCommon.DataConverters;
using Modbus.Device;

namespace Jalmenex.MxProtocolCommon.Services
{
    /// <summary>
    /// The clock of a device with a time container of version 3.0.
    /// </summary>
    /// <remarks>
    /// The device keeps its local time as whole seconds since 1.1.2000 00:00:00 and its time zone as
    /// the offset from UTC in minutes. A new time is written with the registers that follow it
    /// cleared and takes effect when 1 is written to the trigger register.
    /// </remarks>
    public sealed class TimeServiceContainer30 : IMxTimeService
    {
        private static readonly DateTime Epoch = new DateTime(2000, 1, 1, 0, 0, 0);

        private readonly IModbusConnection _connection;
        private readonly ushort _timeReadRegister;
        private readonly ushort _timeWriteRegister;
        private readonly ushort _timeZoneRegister;
        private readonly ushort _triggerRegister;
        private readonly int _timeWriteValueSize;
        private readonly int _timeReadValueSize;
        private readonly int _timeZoneValueSize;

        /// <summary>
        /// The sizes are counted in registers.
        /// </summary>
        public TimeServiceContainer30(IModbusConnection connection, ushort timeReadRegister, ushort timeWriteRegister,
            ushort timeZoneRegister, ushort triggerRegister, int timeWriteValueSize, int timeReadValueSize,
            int timeZoneValueSize)
        {
            _connection = connection ?? throw new ArgumentNullException(nameof(connection));
            _timeReadRegister = timeReadRegister;
            _timeWriteRegister = timeWriteRegister;
            _timeZoneRegister = timeZoneRegister;
            _triggerRegister = triggerRegister;
            _timeWriteValueSize = timeWriteValueSize;
            _timeReadValueSize = timeReadValueSize;
            _timeZoneValueSize = timeZoneValueSize;
        }

        public async Task<RealDateTime> ReadDateTimeAsync(IModbusMaster master, CancellationToken token)
        {
            var seconds = await _connection.ReadParameter(master, _timeReadRegister, (ushort)_timeReadValueSize,
                new UnsignedConverter(_timeReadValueSize * 2), token).ConfigureAwait(false);
            var offset = await _connection.ReadParameter(master, _timeZoneRegister, (ushort)_timeZoneValueSize,
                new SignedConverter(_timeZoneValueSize * 2), token).ConfigureAwait(false);

            return new RealDateTime(Epoch.AddSeconds(seconds), FindTimeZone(TimeSpan.FromMinutes(offset)));
        }

        public async Task WriteDateTimeAsync(RealDateTime dateTime, IModbusMaster master, CancellationToken token)
        {
            if (dateTime == null)
                throw new ArgumentNullException(nameof(dateTime));

            var seconds = (ulong)(dateTime.Date - Epoch).TotalSeconds;
            var value = new UnsignedConverter(_timeReadValueSize * 2).ConvertBack(seconds)
                .Concat(new byte[(_timeWriteValueSize - _timeReadValueSize) * 2])
                .ToArray();
            await _connection.WriteParameter(value, master, _timeWriteRegister, token).ConfigureAwait(false);

            var offset = (long)dateTime.TimeZone.GetUtcOffset(dateTime.Date).TotalMinutes;
            await _connection.WriteParameter(offset, master, _timeZoneRegister,
                new SignedConverter(_timeZoneValueSize * 2), token).ConfigureAwait(false);

            await _connection.WriteParameter(1UL, master, _triggerRegister, new UnsignedConverter(2), token)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// The system zone with that offset, so the user sees a zone he can pick; a zone of its own
        /// when none has it.
        /// </summary>
        private static TimeZoneInfo FindTimeZone(TimeSpan offset)
        {
            var zone = TimeZoneInfo.GetSystemTimeZones().FirstOrDefault(item => item.BaseUtcOffset == offset);
            if (zone != null)
                return zone;

            var name = $"UTC{(offset < TimeSpan.Zero ? "-" : "+")}{offset:hh\\:mm}";
            return TimeZoneInfo.CreateCustomTimeZone(name, offset, name, name);
        }
    }
}
