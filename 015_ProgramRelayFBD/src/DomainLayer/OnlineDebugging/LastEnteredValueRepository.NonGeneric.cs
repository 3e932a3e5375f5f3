/*
 * Keeps the last entered value text for each variable type in memory. Storing again for the same
 * type overwrites the earlier entry, and loading a type that was never stored returns null instead
 * of throwing.
 */
using System.Collections.Generic;

using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging
{
    public sealed class LastEnteredValueRepository
    {
        public LastEnteredValueRepository()
        {
            _values = new Dictionary<VariableType, string>();
        }

        public void Store(VariableType variableType, string value)
        {
            _values[variableType] = value;            
        }
        
        public string Load(VariableType variableType)
        {
            string result;
            if (!_values.TryGetValue(variableType, out result))
            {
                return null;
            }

            return result;
        }

        private readonly Dictionary<VariableType, string> _values;
    }
}
