/*
 * EmptyRule is a rule with no next rule and an empty body. NetStorageVariableCheckRule gives rules
 * a register range check: with minRegister 100 and registerCount 10, registers 100 to 109 are
 * valid. A DInt at 109 spans 109 and 110, so it fails, and the error reports the range as 100 to
 * 108.
 */
using Nevron.Diagram;
using Nevron.Dom;
using Jalmenex.Compiling;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.Properties;
using System;
using System.Collections.Generic;

namespace ProgramRelayFBD.DomainLayer.SchemeAnalyzer
{
    internal sealed class EmptyRule : BaseRule
    {
        public EmptyRule() : base(null)
        {
        }

        /// <summary>
        /// Does nothing, so a chain can end here without a null check.
        /// </summary>
        internal override void ExecuteRule(Element element)
        {
        }
    }

    internal abstract class NetStorageVariableCheckRule : BaseRule
    {
        protected NetStorageVariableCheckRule(BaseRule nextRule)
            : base(nextRule)
        {
        }

        protected void CheckIfWithinStorageBounds(Element element, NetworkVariableInfo netVariable, int minRegister, int registerCount)
        {
            uint minVar = netVariable.VariableModel.Register;
            // A DInt occupies two consecutive registers, so its upper register is one past the
            // start.
            uint maxVar = netVariable.TypeVariable == VariableType.DInt ? minVar + 1 : minVar;

            if (minVar < minRegister || maxVar >= registerCount + minRegister)
            {
                // The upper bound reported in the message is lowered by the variable's width: 2
                // for DInt, 1 otherwise.
                int aHelper = netVariable.TypeVariable == VariableType.DInt ? 2 : 1;
                throw new CompilerException(String.Format(
                    Resources.NetworkElementVariableModbusRangeError,
                    minRegister, registerCount + minRegister - aHelper),
                    new List<INNode> { element });
            }
        }
    }
}
