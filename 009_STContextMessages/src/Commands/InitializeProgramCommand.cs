/*
 * Input to program initialization. User functions and function blocks arrive as documents paired
 * with source file Guids, while system function blocks and system functions arrive as plain source
 * documents without ids. All four sequences are copied into arrays at construction.
 */
using CommandProcessor;
using System.Collections.Generic;
using System.Linq;

namespace STContext.Messages.Commands
{
    public class InitializeProgramCommand : Command
    {
        public IReadOnlyCollection<UserSourceDocument> Functions { get; }
        public IReadOnlyCollection<UserSourceDocument> FunctionBlocks { get; }
        public IReadOnlyCollection<SourceDocument> SystemFunctionBlocks { get; }
        public IReadOnlyCollection<SourceDocument> SystemFunctions { get; }
        public InitializeProgramCommand(IEnumerable<UserSourceDocument> functions,
            IEnumerable<UserSourceDocument> functionBlocks,
            IEnumerable<SourceDocument> systemFunctionBlocks,
            IEnumerable<SourceDocument> systemFunctions)
        {
            // The copies run in this order: system functions, system blocks, user functions, user
            // blocks. A null sequence stops construction with ArgumentNullException.
            this.SystemFunctions = systemFunctions.ToArray();
            this.SystemFunctionBlocks = systemFunctionBlocks.ToArray();
            this.Functions = functions.ToArray();
            this.FunctionBlocks = functionBlocks.ToArray();
        }
    }
}
