/*
 * Immutable description of where a network variable lives: start register, bit, register count and
 * variable type.
 */
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.ApplicationLayer.BoundaryDataObjects
{
    public sealed class NetworkVariableData
    {
        public uint Register { get; }
        public int RegisterCount { get; }
        public VariableType VariableType { get; }
        public uint Bit { get; }

        /// <summary>
        /// The arguments come in the order register, bit, count, type, which differs from the
        /// property order above.
        /// </summary>
        public NetworkVariableData(uint register, uint bit, int registerCount, VariableType variableType)
        {
            Register = register;
            Bit = bit;
            RegisterCount = registerCount;
            VariableType = variableType;
        }

        /// <summary>
        /// Copies an RS-485 variable's register, bit and type, and takes the count from
        /// GetRegisterCount.
        /// </summary>
        public static NetworkVariableData FromRs485Variable(IRs485VariableInfo variableInfo)
        {
            return new NetworkVariableData(variableInfo.Register,
                variableInfo.Bit,
                variableInfo.GetRegisterCount(),
                variableInfo.Type);
        }
    }
}
