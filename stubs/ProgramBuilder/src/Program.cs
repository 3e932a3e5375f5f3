// Stand-in for the maker's program builder of a device packet (the family's ProgramBuilderFileName),
// which the program runs in the folder where it deploys the device's files (Bin/Device of the
// user's data): from the data of the logic container that the compile has written there
// (Logic.dat, the code of the user program) it builds the program file default.prg in the folder
// Output beside Bin, which the program writes into the relay as its file 0xFFF0.
namespace ProgramBuilder
{
    using System.IO;

    internal static class Program
    {
        private static int Main()
        {
            var device = Directory.GetCurrentDirectory();
            var logic = Path.Combine(device, "Logic.dat");
            if (!File.Exists(logic))
                return 1;
            var output = Path.Combine(device, "..", "..", "Output");
            Directory.CreateDirectory(output);
            File.Copy(logic, Path.Combine(output, "default.prg"), true);
            return 0;
        }
    }
}
