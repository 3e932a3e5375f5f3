using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ProgrammableRelay.Factories;

namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// An instance of a function block in the program: its id and a variable for each variable of
    /// its template.
    /// </summary>
    public sealed class FunctionalBlockInstance
    {
        private readonly List<BaseVariable> _variables;

        public FunctionalBlockInstance(int instanceId, FunctionalBlockTemplate template)
        {
            InstanceId = instanceId;
            Template = template ?? throw new ArgumentNullException(nameof(template));
            _variables = template.Variables.Select(new VariableFactory().Create).ToList();
        }

        public int InstanceId { get; }

        public FunctionalBlockTemplate Template { get; }

        public IEnumerable<BaseVariable> GetVariables() => _variables;

        public BaseVariable GetVariableByIndex(int index) => _variables[index];

        /// <summary>
        /// The value that the simulation gives the variable with the given name.
        /// </summary>
        public object GetSimulatorVariableValueByName(string name)
        {
            var index = GetVariableIndexByName(name);
            if (index < 0)
            {
                throw new ArgumentException(Template.Name + " has no variable " + name + ".", nameof(name));
            }

            return _variables[index].ValueSimulator;
        }

        /// <summary>
        /// Index of the variable with the given name; -1 when the block has none.
        /// </summary>
        public int GetVariableIndexByName(string name)
        {
            return _variables.FindIndex(item => string.Equals(item.Template.Name, name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
