using System;
using System.Linq;
using Jalmenex.General.Interfaces;

namespace Jalmenex.ProgrammableRelay.Series200
{
    /// <summary>
    /// Where the variables of the logic of a device lie in its memory.
    /// </summary>
    public sealed class GlobalVariableDictionary
    {
        private readonly Generator _logicGenerator;

        public GlobalVariableDictionary(Generator logicGenerator)
        {
            _logicGenerator = logicGenerator ?? throw new ArgumentNullException(nameof(logicGenerator));
        }

        /// <summary>
        /// Offset of the variable in the memory that holds it.
        /// </summary>
        public int GetOffset(IRealVariable variable)
        {
            var found = _logicGenerator.GetVariables().FirstOrDefault(item => ReferenceEquals(item, variable))
                ?? throw new ArgumentException("The variable is not one of the logic.", nameof(variable));
            return found.Address;
        }
    }
}
