/*
 * Sealed description of a function: its Guid, its name, its inputs, a single output and its
 * documentation. The inputs are copied into an array, so a null inputs sequence throws
 * ArgumentNullException, while the output, name and metadata are stored unchecked and may be null.
 */
using STContext.Messages;
using System;
using System.Collections.Generic;
using System.Linq;

namespace STContext.Messages
{
    public sealed class Function
    {
        public Guid Id { get; }

        public IReadOnlyCollection<Input> Inputs { get; }

        public Output Output { get; }

        public string Name { get; }
        public FunctionDocumentation MetaData { get; }

        public Function(Guid id, IEnumerable<Input> inputs, Output output, string name, FunctionDocumentation metaData)
        {
            this.Id = id;
            this.Inputs = inputs.ToArray();
            this.Output = output;
            this.Name = name;
            this.MetaData = metaData;
        }
    }
}
