// Starts the update server stand-in by hand: UpdateServer.exe <folder> [port].
namespace UpdateServer
{
    using System;

    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: UpdateServer.exe <folder> [port]");
                return 1;
            }

            using var server = new StaticFileServer(args[0], args.Length > 1 ? int.Parse(args[1]) : 0);
            server.Start();
            Console.WriteLine($"Serving {server.Folder} at {server.Address}; press Enter to stop.");
            Console.ReadLine();
            return 0;
        }
    }
}
