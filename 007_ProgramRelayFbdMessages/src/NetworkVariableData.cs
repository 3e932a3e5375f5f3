/*
 * Describes a network variable: Guid, name, type and optional comment, plus an int register and
 * bit number. It repeats VariableData's four members rather than deriving from it, so it has no
 * IsEmpty.
 */
using System;

namespace ProgramRelayFbd.Messages
{
	public class NetworkVariableData
	{
		public Guid UniqueId { get; }
		public string NameVariable { get; }
		public VariableType Type { get; }
		public string Comment { get; }
        public int Register { get; }
        public int BitNumber { get; }

        public NetworkVariableData(Guid uniqueId, string nameVariable, VariableType type, int register, int bitNumber, string comment = null)
        {
            UniqueId = uniqueId;
            NameVariable = nameVariable;
            Type = type;
            BitNumber = bitNumber;
            Register = register;
            Comment = comment;
        }
    }
}
