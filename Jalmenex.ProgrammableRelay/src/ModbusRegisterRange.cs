namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// Registers of a memory that other devices reach: the first one and how many there are.
    /// </summary>
    public readonly struct ModbusRegisterRange
    {
        public ModbusRegisterRange(int start, int length)
        {
            Start = start;
            Length = length;
        }

        public int Start { get; }

        public int Length { get; }
    }
}
