/*
 * Plain record tying a variable's name and type to an integer register; the constructor sets all
 * three and they are read-only from outside.
 */
namespace ProgramRelayFbd.Messages.Cloud
{
    public class NetworkVariableData
    {
        public string Name { get; private set; }

        public VariableType Type { get; private set; }

        public int Register { get; private set; }

        public NetworkVariableData(string name, VariableType type, int register)
        {
            Name = name;
            Type = type;
            Register = register;
        }
    }
}
