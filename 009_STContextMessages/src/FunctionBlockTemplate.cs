/*
 * Sealed definition of a function block: its Guid, its name, its documentation and three arrays
 * holding inputs, internal variables and outputs. Because Variable is a base class, the variables
 * array may also hold VariableAsArray or VaraibleAsFunctionBlockInstance entries.
 */
using STContext.Messages;
using System;
using System.Linq;
using System.Collections.Generic;

namespace STContext.Messages
{
    public sealed class FunctionBlockTemplate
    {
        public Guid Id { get; }

        public FunctionBlockInput[] Inputs { get; }

        public Variable[] Variables { get; }
        public FunctionBlockOutput[] Outputs { get; }

        public string Name { get; }
        public FunctionBlockDocumentation MetaData { get; }

        public FunctionBlockTemplate(Guid id,
            IEnumerable<FunctionBlockInput> inputs,
            IEnumerable<Variable> variables,
            IEnumerable<FunctionBlockOutput> outputs,
            string name, FunctionBlockDocumentation metaData)
        {
            Id = id;
            // Each of the three sequences is copied and must be non-null, because ToArray throws
            // ArgumentNullException on null; the name and metadata are not checked.
            Inputs = inputs.ToArray();
            Variables = variables.ToArray();
            Outputs = outputs.ToArray();
            Name = name;
            MetaData = metaData;
        }
    }
}
