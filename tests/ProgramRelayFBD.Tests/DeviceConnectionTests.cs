using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using RelayStandIn;
using Xunit;

namespace ProgramRelayFBD.Tests
{
    public class DeviceConnectionTests
    {
        [Fact]
        public async Task RelayOnEthernetIsFoundAndTakesAFile()
        {
            using var relay = new ModbusTcpRelay(0, "PR-1", "2.1.7", "42");
            relay.Start();
            var device = new Device { ConnectionType = DomainLayer.ConnectionType.Ethernet, IpAddress = "127.0.0.1", TcpPort = (ushort)relay.Port };

            // The connection test runs first; the Dev and Ver asserted next are only checked after
            // it.
            Assert.True(await device.TestConnectionAsync(CancellationToken.None));
            Assert.Equal("PR-1", device.Dev.Value);
            Assert.Equal("2.1.7", device.Ver.Value);
            Assert.True(await device.IsPasswordMatch(null, CancellationToken.None));
            Assert.False(await device.IsPasswordMatch("secret", CancellationToken.None));
            using var file = new MemoryStream(new byte[] { 1, 2, 3, 4, 5 });
            await device.WriteFileByModbus(file, 0xFFF0, _ => { }, null, CancellationToken.None);
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5 }, relay.Files[0xFFF0]);
        }

        [Fact]
        public async Task ModuleFirmwareWriteCancelledByTheUserEndsAsCancelled()
        {
            using var relay = new ModbusTcpRelay(0, "PR-1", "2.1.7", "42");
            relay.Start();
            var device = new Device { ConnectionType = DomainLayer.ConnectionType.Ethernet, IpAddress = "127.0.0.1", TcpPort = (ushort)relay.Port };
            Assert.True(await device.TestConnectionAsync(CancellationToken.None));
            using var firmware = new MemoryStream(new byte[] { 1, 0, 0, 0, 7 });

            // The token is cancelled before the call, so ThrowsAnyAsync passes on
            // OperationCanceledException or any type derived from it.
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => device.CreateDevicePrmProxy(1, "PRM-24.2", 1251)
                .WriteFileByModbus(firmware, 144, _ => { }, null, new CancellationToken(true)));
        }
    }
}
