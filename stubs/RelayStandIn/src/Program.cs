// Starts the relay stand-in by hand: RelayStandIn.exe [port] [dev] [version] [serial number]
// [file of the code of the user program it holds] on Ethernet, or RelayStandIn.exe serial [dev]
// [version] [serial number] [loader device version] [loader version] [module in slot 1] on a
// pseudo-terminal. While it runs, a line "<analog input> <raw value>" (e.g. "1 105") gives the
// serial relay the raw value that an analog input measures; Enter or any other line stops it.
namespace RelayStandIn
{
    using System;

    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length > 0 && args[0] == "serial")
                return Serial(args);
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

        private static int Serial(string[] args)
        {
            var dev = args.Length > 1 ? args[1] : "PR200-24.2";
            var version = args.Length > 2 ? args[2] : "2.0";
            var serialNumber = args.Length > 3 ? args[3] : "0000000001";
            var loaderDeviceVersion = args.Length > 4 ? ushort.Parse(args[4]) : (ushort)8770;
            var loaderVersion = args.Length > 5 ? ushort.Parse(args[5]) : (ushort)1;

            using var relay = new SerialRelay(dev, version, serialNumber, loaderDeviceVersion, loaderVersion);
            if (args.Length > 6)
                relay.PutModule(1, args[6], version);
            relay.Start();
            Console.WriteLine($"Relay {dev} {version} answers on the serial port {relay.PortName}; press Enter to stop.");
            if (relay.AnalogInputCount > 0)
                Console.WriteLine($"Its analog inputs 1-{relay.AnalogInputCount} measure 0 until a line \"<input> <raw value>\" (e.g. \"1 105\") gives one a value.");
            while (relay.Measure(Console.ReadLine()))
            {
            }
            return 0;
        }
    }
}
