using System;

namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// A cell of the stack of the device: its bytes and what was put there, for the user.
    /// </summary>
    public sealed class StackCell
    {
        public static readonly StackCell Empty = new StackCell(new byte[4], (string)null);

        private readonly Func<string> _description;

        public StackCell(byte[] value, string description)
            : this(value, () => description)
        {
        }

        /// <summary>
        /// The description is made only when someone reads it.
        /// </summary>
        internal StackCell(byte[] value, Func<string> description)
        {
            Value = value ?? throw new ArgumentNullException(nameof(value));
            _description = description;
        }

        public byte[] Value { get; }

        public string Description => _description?.Invoke();

        /// <summary>
        /// Instruction that follows the one that filled the cell, to find the cell when debugging.
        /// </summary>
        public long NextInstructionNumber { get; set; }

        public override string ToString() => Description ?? BitConverter.ToString(Value);
    }
}
