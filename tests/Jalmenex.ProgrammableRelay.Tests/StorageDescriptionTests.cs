/*
 * Checks that only storage descriptions with outside addresses produce register ranges, and that
 * the same register written in hex and in decimal merges into one range.
 */
using Xunit;

namespace Jalmenex.ProgrammableRelay.Tests
{
    public class StorageDescriptionTests
    {
        [Fact]
        public void ModbusRegisterRanges_SpanTheRegistersOfEachMemoryThatHasAny()
        {
            var network = new StorageDescription(new[]
            {
                new AddressOutside { AddressRegister = "0x100", Count = 4 },
                new AddressOutside { AddressRegister = "256", Count = 8 }
            });
            var ram = new StorageDescription();

            var ranges = new[] { ram, network }.GetModbusRegisterRanges();

            var range = Assert.Single(ranges);
            // 0x100 is register 256, so the spans of 4 and 8 registers from it merge into one
            // range of length 8.
            Assert.Equal(0x100, range.Start);
            Assert.Equal(8, range.Length);
        }
    }
}
