// Starts the relay stand-in by hand: RelayStandIn.exe [port] [dev] [version] [serial number]
// [file of the code of the user program it holds].
namespace RelayStandIn
{
    using System;

    internal static class Program
    {
        private static int Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 502;
            var dev = args.Length > 1 ? args[1] : "RELAY";
            var version = args.Length > 2 ? args[2] : "1.0.0";
            var serialNumber = args.Length > 3 ? args[3] : "0000000001";

            using var relay = new ModbusTcpRelay(port, dev, version, serialNumber);
            if (args.Length > 4)
                relay.OnlineDebug.Program = System.IO.File.ReadAllBytes(args[4]);
            relay.Start();
            Console.WriteLine($"Relay {dev} {version} answers Modbus TCP at 127.0.0.1:{relay.Port}; press Enter to stop.");
            Console.ReadLine();
            return 0;
        }
    }
}
