namespace Jalmenex.ExternalInterfaces.Domain
{
    /// <summary>
    /// Where the value of a network variable lies in the registers of its device.
    /// </summary>
    public readonly struct NetworkVariableValuePointer
    {
        public NetworkVariableValuePointer(int register, int bit, int registerCount)
        {
            Register = register;
            Bit = bit;
            RegisterCount = registerCount;
        }

        public int Register { get; }

        public int Bit { get; }

        public int RegisterCount { get; }
    }
}
