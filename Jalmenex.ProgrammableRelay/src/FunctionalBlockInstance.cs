using System;
using System.Collections.Generic;
using System.Linq;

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
            _variables = template.Variables.Select(CreateVariable).ToList();
        }

        public int InstanceId { get; }

        public FunctionalBlockTemplate Template { get; }

        public IEnumerable<BaseVariable> GetVariables() => _variables;

        public BaseVariable GetVariableByIndex(int index) => _variables[index];

        /// <summary>
        /// Index of the variable with the given name; -1 when the block has none.
        /// </summary>
        public int GetVariableIndexByName(string name)
        {
            return _variables.FindIndex(item => string.Equals(item.Template.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        private static BaseVariable CreateVariable(VariableTemplate template)
        {
            if (template is VariableArrayTemplate arrayTemplate)
            {
                return new DeviceArrayVariable(arrayTemplate, arrayTemplate.Elements.Select(item => new ArrayElementVariable(item)));
            }

            return new DeviceVariable(template);
        }
    }
}
