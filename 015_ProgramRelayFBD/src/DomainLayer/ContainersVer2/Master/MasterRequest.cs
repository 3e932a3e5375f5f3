/*
 * Value object for one master-mode Modbus request: a variable address and type, a register and
 * bit, a function code, a period, an optional control variable address and a ByChanging flag. The
 * constructor checks the bit, register and function ranges before it stores anything, and equality
 * compares all eight properties.
 */
using System;
using System.Collections.Generic;
using DomainTemplates;
using Jalmenex.ProgrammableRelay;
using VariableType = Jalmenex.ProgrammableRelay.VariableType;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Master
{
    internal sealed class MasterRequest : ValueObject<MasterRequest>
    {
        public int VariableAddress { get; }
        public Period Period { get; }
        public int ControlVariableAddress { get; }
        public bool ByChanging { get; }
        public int RegisterNumber { get; }
        public int BitNumber { get; }
        public byte ModbusFunction { get; }
        public VariableType VariableType { get; }

        /// <summary>
        /// When left out, controlVariableAddress is -1 and byChanging is false.
        /// </summary>
        public MasterRequest(int variableAddress, VariableType variableType, byte modbusFunction, int registerNumber,
                             int bitNumber, Period period, int controlVariableAddress = -1, bool byChanging = false)
        {
            // The checks run bit, then register, then function, so with several bad arguments the
            // exception names the first one; 0..15 covers the 16 bits of a Modbus register.
            if ((bitNumber < 0) || (bitNumber > 15))
            {
                throw new ArgumentOutOfRangeException(nameof(bitNumber));
            }

            if ((registerNumber < 0) || (registerNumber > 65535))
            {
                throw new ArgumentOutOfRangeException(nameof(registerNumber));
            }

            // modbusFunction is a byte and cannot go below zero, so only the upper bound is
            // checked; 16 throws.
            if (modbusFunction > 15)
            {
                throw new ArgumentOutOfRangeException(nameof(modbusFunction));
            }

            VariableAddress = variableAddress;
            VariableType = variableType;
            ModbusFunction = modbusFunction;
            Period = period;
            ControlVariableAddress = controlVariableAddress;
            ByChanging = byChanging;
            RegisterNumber = registerNumber;
            BitNumber = bitNumber;
        }

        protected override IEnumerable<object> GetEqualityAttributes()
        {
            yield return VariableAddress;
            yield return Period;
            yield return ControlVariableAddress;
            yield return ByChanging;
            yield return RegisterNumber;
            yield return BitNumber;
            yield return ModbusFunction;
            yield return VariableType;
        }
    }
}
