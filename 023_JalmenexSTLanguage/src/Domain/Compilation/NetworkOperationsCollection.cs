using System.Collections;
using System.Collections.Generic;
using Jalmenex.STLanguage.Domain.Compilation.Operations;

namespace Jalmenex.STLanguage.Domain.Compilation
{
    /// <summary>
    /// The operations of one network in program order. StackDelta is how far the operations added
    /// so far moved the stack top, which is what stack positions are counted from.
    /// </summary>
    public class NetworkOperationsCollection : IEnumerable<Operation>
    {
        private readonly List<Operation> _operations = new List<Operation>();

        public int StackDelta { get; private set; }

        /// <summary>
        /// The deepest the operations take the stack above where the network starts.
        /// </summary>
        public int MaxStackDelta { get; private set; }

        public void Add(Operation operation)
        {
            _operations.Add(operation);
            StackDelta += operation.StackMovement;
            if (StackDelta > MaxStackDelta)
            {
                MaxStackDelta = StackDelta;
            }
        }

        public IEnumerator<Operation> GetEnumerator() => _operations.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
