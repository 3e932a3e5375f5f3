namespace Jalmenex.ProgrammableRelay.LowLevelStructures
{
    /// <summary>
    /// A label in the code of a program that an instruction calls: the number of the program in
    /// the low word and the label in it in the high word.
    /// </summary>
    public readonly struct FbLabelData
    {
        public FbLabelData(ushort programNumber, ushort labelNumber)
        {
            Value = (uint)labelNumber << 16 | programNumber;
        }

        public uint Value { get; }
    }
}
