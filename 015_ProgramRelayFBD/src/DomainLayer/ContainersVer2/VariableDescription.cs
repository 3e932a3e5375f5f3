/*
 * Value object describing how one program variable appears as a parameter: its variable id,
 * display name and node value, plus a Modbus register and default value for network variables. It
 * is built only through AsStandard and AsNetwork. Name, register and default value can each be set
 * just once. Equality compares all five values.
 */
using System;
using System.Collections.Generic;
using Jalmenex.General;
using Jalmenex.ProgrammableRelay;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
    public sealed class VariableDescription : ValueObject<VariableDescription>
    {
        private string _variableName;
        /// <summary>
        /// -1 means no register; BuildByVariable writes a register only when it is 0 or more.
        /// </summary>
        private int _modbusRegister = -1;
        private object _defaultValue;

        public int VariableId { get; private set; }

        public string VariableName
        {
            get { return _variableName; }

            set
            {
                // Write-once: setting a name when one is present throws InvalidOperationException,
                // and null throws ArgumentNullException.
                if (_variableName != null)
                    throw new InvalidOperationException();

                _variableName = value ?? throw new ArgumentNullException("value");
            }
        }

        public int ModbusRegister
        {
            get { return _modbusRegister; }

            set
            {
                // Write-once and non-negative: a second set throws InvalidOperationException, and
                // a negative value throws ArgumentOutOfRangeException.
                if (_modbusRegister >= 0)
                    throw new InvalidOperationException();

                if (value < 0)
                    throw new ArgumentOutOfRangeException("value");

                _modbusRegister = value;
            }
        }

        public object DefaultValue
        {
            get { return _defaultValue; }

            set
            {
                // Write-once like the name: a second set or a null value throws.
                if (_defaultValue != null)
                    throw new InvalidOperationException();

                _defaultValue = value ?? throw new ArgumentNullException("value");
            }
        }

        public string NodeValue { get; private set; }


        private VariableDescription(int variableId, string nodeValue)
        {
            VariableId = variableId;
            NodeValue = nodeValue;
        }

        public static VariableDescription AsStandard(BaseVariable variable, string variableName)
        {
            // Needs a non-negative id. The node value joins VAR_, IN or OUT from
            // DefineInputOrOutput, and the id, so id 7 gives VAR_IN7 or VAR_OUT7.
            if (variable.Id < 0)
                throw new InvalidOperationException();

            var echoName = DefineInputOrOutput(variable) ? "IN" : "OUT";

            return new VariableDescription(variable.Id, String.Format("VAR_{0}{1}", echoName, variable.Id))
            {
                VariableName = variableName
            };
        }

        public static VariableDescription AsNetwork(BaseVariable variable, string variableName, int registerAddress,
            object defaultValue)
        {
            var echoName = DefineInputOrOutput(variable) ? "IN" : "OUT";

            // The node value uses the register address instead of the id, so register 12 gives
            // NET_IN12 or NET_OUT12. A negative register or a null default value throws from the
            // setters.
            return new VariableDescription(variable.Id, String.Format("NET_{0}{1}", echoName, registerAddress))
            {
                VariableName = variableName,
                ModbusRegister = Convert.ToInt32(registerAddress),
                DefaultValue = defaultValue
            };
        }

        protected override IEnumerable<object> GetEqualityAttributes()
        {
            yield return VariableId;
            yield return VariableName;
            yield return ModbusRegister;
            yield return DefaultValue;
            yield return NodeValue;
        }
        

        /// <summary>
        /// Input storage gives false and Output gives true, with true producing "IN". Other storage
        /// types throw NotSupportedException.
        /// </summary>
        private static bool DefineInputOrOutput(BaseVariable variable)
        {
            switch (variable.Template.StorageType)
            {
                case StorageType.Input:
                    return false;

                case StorageType.Output:
                    return true;

                default:
                    throw new NotSupportedException();
            }
        }
    }
}
