using System;
using DomainTemplates;

using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.DomainLayer.Simulation;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Simulation
{
    /// <summary>
    /// Представляет источник времени для симулятора.
    /// </summary>
    internal class TimeSource : ITimeSource
    {
        private TimeSpan _nextTime;
        private readonly IDateTimeProvider _dateTimeProvider;

        /// <summary>
        /// Конструктор класса <see cref="TimeSource"/>.
        /// </summary>
        public TimeSource(IDateTimeProvider dateTimeProvider)
        {
            _dateTimeProvider = dateTimeProvider;
        }

        /// <summary>
        /// Получает текущее время в миллисекундах.
        /// </summary>
        /// <returns>Текущее время в миллисекундах.</returns>
        public uint GetCurrentTimeInMs()
        {
            // The wrap happens at 2^32, so for example 4294967296 ms
            // reads as 0.
            return (uint)((ulong)_nextTime.TotalMilliseconds % ((ulong)uint.MaxValue + 1));
        }

        /// <summary>
        /// Получает текущее время.
        /// </summary>
        /// <returns>Текущее время.</returns>
        public TimeSpan GetCurrentTime()
        {
            return _nextTime;
        }

        /// <summary>
        /// Продвигает время на указанное количество миллисекунд.
        /// </summary>
        /// <param name="valueMs">Количество миллисекунд.</param>
        public void StepTime(uint valueMs)
        {
            int seconds = 0;
            int milliseconds;

            // TimeSpan takes its milliseconds as an int, so values above int.MaxValue are split
            // into seconds and a remainder. For example, 3000000000 ms becomes 3000000 s and 0 ms.
            if (valueMs > int.MaxValue)
            {
                seconds = (int)(valueMs / 1000);
                milliseconds = (int)(valueMs % 1000);
            }
            else
            {
                milliseconds = Convert.ToInt32(valueMs);
            }

            var stepTime = new TimeSpan(days: 0, hours: 0, minutes: 0, seconds, milliseconds);
            _nextTime = _nextTime.Add(stepTime);

            // Subscribers get the new time before the date-time provider is advanced, so a handler
            // that reads the provider still sees the old time.
            DomainEvents.Raise(new SimulatorCurrentTimeChangedEvent(_nextTime));
            // Reset does not rewind the provider, so it keeps the total of all steps taken across
            // resets.
            _dateTimeProvider.Add(stepTime);
        }

        /// <summary>
        /// Сбрасывает текущее время.
        /// </summary>
        public void ResetTime()
        {
            _nextTime = new TimeSpan();
            DomainEvents.Raise(new SimulatorCurrentTimeChangedEvent(_nextTime));
        }
    }
}
