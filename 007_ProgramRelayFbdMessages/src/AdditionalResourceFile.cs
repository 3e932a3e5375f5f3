/*
 * Holds one extra resource file for a finished build: a name, a byte payload and an integer
 * address, all fixed at construction.
 */
namespace ProgramRelayFbd.Messages
{
    public class AdditionalResourceFile
    {
        public int Address { get; }
        public byte[] Data { get; }
        public string Name { get; }

        public AdditionalResourceFile(int address, byte[] data, string name)
        {
            Address = address;
            Data = data;
            Name = name;
        }
    }
}
