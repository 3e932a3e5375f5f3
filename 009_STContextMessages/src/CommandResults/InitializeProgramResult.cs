/*
 * Bundles what program initialization reports back: units with the units they invoke,
 * documentation for functions and for function blocks, and the standard function block templates.
 * Each input sequence is enumerated once and copied into an array that is exposed as a read-only
 * collection.
 */
using CommandProcessor;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace STContext.Messages.CommandResults
{
    public class InitializeProgramResult : CommandResult
    {
        public IReadOnlyCollection<CompilationUnitWithInvocations> Units { get; }
        public IReadOnlyCollection<FunctionDocumentation> FunctionDocumentations { get; }
        public IReadOnlyCollection<FunctionBlockDocumentation> FunctionBlockDocumentations { get; }
        /// <summary>
        /// Filled from the last constructor argument, standardFunctionBlocks.
        /// </summary>
        public IReadOnlyCollection<FunctionBlockTemplate> StandartdFunctionBlocks { get; }
        public InitializeProgramResult(IEnumerable<CompilationUnitWithInvocations> units,
            IEnumerable<FunctionDocumentation> functionDocumentations,
            IEnumerable<FunctionBlockDocumentation> functionBlockDocumentations,
            IEnumerable<FunctionBlockTemplate> standardFunctionBlocks)
        {
            // All four arguments are required, because ToArray throws ArgumentNullException on a
            // null sequence; the standard blocks are copied first.
            this.StandartdFunctionBlocks = standardFunctionBlocks.ToArray();

            this.Units = units.ToArray();
            this.FunctionDocumentations = functionDocumentations.ToArray();
            this.FunctionBlockDocumentations = functionBlockDocumentations.ToArray();
        }
    }
}
