/*
 * Serves clock reads and writes from an in-memory RealDateTime. ReadFailure or WriteFailure make
 * the matching call throw, and Writes counts write attempts.
 */
using System;
using System.Threading.Tasks;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using PasswordModule.Tests;

namespace RealTimeClockModule.Tests
{
    /// <summary>
    /// The program's clock host over a device whose clock is a value in memory.
    /// </summary>
    public sealed class DeviceClockHost : RecordingHost, IDateTimeContainerHost
    {
        public DeviceClockHost(RealDateTime clock)
        {
            Clock = clock;
        }

        public RealDateTime Clock { get; private set; }

        public Exception ReadFailure { get; set; }

        public Exception WriteFailure { get; set; }

        public int Writes { get; private set; }

        public Task<RealDateTime> ReadDateTimeAsync()
        {
            // The exception is thrown directly from the call, not returned as a faulted task.
            if (ReadFailure != null)
                throw ReadFailure;
            return Task.FromResult(Clock);
        }

        public Task WriteDateTimeAsync(RealDateTime realDateTime)
        {
            // Counted before the failure check, so a failed write still counts while leaving Clock
            // unchanged.
            Writes++;
            if (WriteFailure != null)
                throw WriteFailure;
            Clock = realDateTime;
            return Task.CompletedTask;
        }
    }
}
