// Starts the package feed stand-in by hand: PackageFeedServer.exe <folder of .nupkg files> [port].
namespace PackageFeedServer
{
    using System;

    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: PackageFeedServer.exe <folder of .nupkg files> [port]");
                return 1;
            }

            using var server = new FeedServer(args[0], args.Length > 1 ? int.Parse(args[1]) : 0);
            server.Start();
            Console.WriteLine($"Feed of {server.Folder} at {server.Address}; press Enter to stop.");
            Console.ReadLine();
            return 0;
        }
    }
}
