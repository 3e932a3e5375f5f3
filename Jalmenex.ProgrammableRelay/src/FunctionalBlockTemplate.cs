using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// A function block as the program defines it: its kind, name and the templates of its
    /// variables in their order.
    /// </summary>
    public sealed class FunctionalBlockTemplate
    {
        public FunctionalBlockTemplate(FB type, string name, IEnumerable<VariableTemplate> variables)
        {
            Type = type;
            Name = name;
            Variables = variables.ToList();
        }

        public FB Type { get; }

        public string Name { get; }

        public IReadOnlyList<VariableTemplate> Variables { get; }
    }
}
