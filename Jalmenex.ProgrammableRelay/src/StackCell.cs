using System;

namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// A cell of the stack of the device: its bytes and what was put there, for the user.
    /// </summary>
    public sealed class StackCell
    {
        public static readonly StackCell Empty = new StackCell(new byte[4], null);

        public StackCell(byte[] value, string description)
        {
            Value = value ?? throw new ArgumentNullException(nameof(value));
            Description = description;
        }

        public byte[] Value { get; }

        public string Description { get; }

        /// <summary>
        /// Instruction that follows the one that filled the cell, to find the cell when debugging.
        /// </summary>
        public int NextInstructionNumber { get; set; }

        public override string ToString() => Description ?? BitConverter.ToString(Value);
    }
}
