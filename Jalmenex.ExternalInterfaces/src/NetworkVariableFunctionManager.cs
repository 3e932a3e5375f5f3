using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ProgrammableRelay;

namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// The Modbus functions that a device supports, offered by the type of a network variable.
    /// Each list starts with the empty function, then gives the device's functions that fit the
    /// type, by function code: coils and discrete inputs for discrete variables, registers for the
    /// others. A floating-point value takes more than one register, so it is written only by the
    /// function that writes several registers.
    /// </summary>
    public sealed class NetworkVariableFunctionManager
    {
        private static readonly Rs485ReadFunction[] DiscreteReadFunctions =
            { Rs485ReadFunction.ReadCoils, Rs485ReadFunction.ReadDiscreteInputs };

        private static readonly Rs485ReadFunction[] RegisterReadFunctions =
            { Rs485ReadFunction.ReadHoldingRegisters, Rs485ReadFunction.ReadInputRegisters };

        private static readonly Rs485WriteFunction[] DiscreteWriteFunctions =
            { Rs485WriteFunction.WriteSingleCoil, Rs485WriteFunction.WriteMultipleCoils };

        private static readonly Rs485WriteFunction[] RegisterWriteFunctions =
            { Rs485WriteFunction.WriteSingleRegister, Rs485WriteFunction.WriteMultipleRegisters };

        private static readonly Rs485WriteFunction[] MultipleRegisterWriteFunctions =
            { Rs485WriteFunction.WriteMultipleRegisters };

        private readonly HashSet<Rs485ReadFunction> _readFunctions;

        private readonly HashSet<Rs485WriteFunction> _writeFunctions;

        public NetworkVariableFunctionManager(IEnumerable<Rs485ReadFunction> readFunctions,
            IEnumerable<Rs485WriteFunction> writeFunctions)
        {
            _readFunctions = new HashSet<Rs485ReadFunction>(readFunctions ?? throw new ArgumentNullException(nameof(readFunctions)));
            _writeFunctions = new HashSet<Rs485WriteFunction>(writeFunctions ?? throw new ArgumentNullException(nameof(writeFunctions)));
        }

        /// <summary>
        /// The empty function, then the device's read functions for the type.
        /// </summary>
        public IEnumerable<Rs485ReadFunction> GetReadFunctions(VariableType variableType)
        {
            var candidates = IsDiscrete(variableType) ? DiscreteReadFunctions : RegisterReadFunctions;
            return new[] { Rs485ReadFunction.NoFunction }
                .Concat(candidates.Where(_readFunctions.Contains))
                .ToList();
        }

        /// <summary>
        /// The empty function, then the device's write functions for the type.
        /// </summary>
        public IEnumerable<Rs485WriteFunction> GetWriteFunctions(VariableType variableType)
        {
            var candidates = IsDiscrete(variableType)
                ? DiscreteWriteFunctions
                : IsFloatingPoint(variableType) ? MultipleRegisterWriteFunctions : RegisterWriteFunctions;
            return new[] { Rs485WriteFunction.NoFunction }
                .Concat(candidates.Where(_writeFunctions.Contains))
                .ToList();
        }

        private static bool IsDiscrete(VariableType variableType) =>
            variableType == VariableType.BOOL || variableType == VariableType.Bit;

        private static bool IsFloatingPoint(VariableType variableType) =>
            variableType == VariableType.Float32 || variableType == VariableType.Real64FloatingPointNumber;
    }
}
