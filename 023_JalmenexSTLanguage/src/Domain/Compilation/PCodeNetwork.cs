using System;
using System.Linq;

namespace Jalmenex.STLanguage.Domain.Compilation
{
    /// <summary>
    /// The code of one function or function block, ready to be written as bytes.
    /// </summary>
    public class PCodeNetwork
    {
        private readonly NetworkOperationsCollection _operations;

        public PCodeNetwork(string sourceFile, ProgramNetwork programNetwork, NetworkOperationsCollection operations)
        {
            SourceFile = sourceFile;
            ProgramNetwork = programNetwork;
            _operations = operations;
        }

        public string SourceFile { get; }
        public ProgramNetwork ProgramNetwork { get; }

        /// <summary>
        /// The stack elements the network needs beyond those it is called with.
        /// </summary>
        public int StackSize => _operations.MaxStackDelta;

        /// <summary>
        /// The code words of all operations in order, each as two little-endian bytes.
        /// </summary>
        public byte[] Emit()
        {
            return _operations
                .SelectMany(operation => operation.Emit())
                .SelectMany(BitConverter.GetBytes)
                .ToArray();
        }
    }
}
