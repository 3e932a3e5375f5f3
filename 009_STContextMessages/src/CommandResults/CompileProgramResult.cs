/*
 * Carries the compiled networks back as a command result, copying the given sequence into an array
 * once at construction.
 */
using CommandProcessor;
using System.Collections.Generic;
using System.Linq;

namespace STContext.Messages.CommandResults
{
    public class CompileProgramResult : CommandResult
    {
        public CompiledProgramNetwork[] Networks { get; }

        public CompileProgramResult(IEnumerable<CompiledProgramNetwork> networks)
        {
            this.Networks = networks.ToArray();
        }
    }
}
