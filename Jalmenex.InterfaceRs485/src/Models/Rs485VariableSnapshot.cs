using System;
using Jalmenex.ProgrammableRelay;

namespace Jalmenex.InterfaceRs485.Models
{
    /// <summary>
    /// Saved state of a variable of a device on an RS-485 network.
    /// </summary>
    public sealed class Rs485VariableSnapshot
    {
        public Rs485VariableSnapshot(Guid uniqueId, string name, VariableType dataType, uint register, int registerCount,
            uint bitNumber, Rs485ReadFunction readFunction, Rs485WriteFunction writeFunction, Guid startReadingVariable,
            Guid startWritingVariable, Guid rwStatusVariable, string comment, Guid ownerDeviceId,
            bool? writedVariableToChanged)
        {
            UniqueId = uniqueId;
            Name = name;
            DataType = dataType;
            Register = register;
            RegisterCount = registerCount;
            BitNumber = bitNumber;
            ReadFunction = readFunction;
            WriteFunction = writeFunction;
            StartReadingVariable = startReadingVariable;
            StartWritingVariable = startWritingVariable;
            RwStatusVariable = rwStatusVariable;
            Comment = comment;
            OwnerDevice = ownerDeviceId;
            WritedVariableToChanged = writedVariableToChanged;
        }

        public Guid UniqueId { get; }

        public string Name { get; }

        public VariableType DataType { get; }

        public uint Register { get; }

        public int RegisterCount { get; }

        public uint BitNumber { get; }

        public Rs485ReadFunction ReadFunction { get; }

        public Rs485WriteFunction WriteFunction { get; }

        /// <summary>
        /// Project variable that starts a read of this variable; Guid.Empty when there is none.
        /// </summary>
        public Guid StartReadingVariable { get; }

        public Guid StartWritingVariable { get; }

        /// <summary>
        /// Project variable that receives the result of the exchange.
        /// </summary>
        public Guid RwStatusVariable { get; }

        public string Comment { get; }

        public Guid OwnerDevice { get; }

        /// <summary>
        /// Whether the variable is written whenever it changes; null in records saved before the
        /// choice existed.
        /// </summary>
        public bool? WritedVariableToChanged { get; }
    }
}
