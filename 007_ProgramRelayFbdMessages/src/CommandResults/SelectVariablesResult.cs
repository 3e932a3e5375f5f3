/*
 * Returns several selected variables as a command result, copying the sequence into a new array at
 * construction so later changes to the source don't show here.
 */
using CommandProcessor;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFbd.Messages.CommandResults
{
    public sealed class SelectVariablesResult : CommandResult
    {
        public SelectVariablesResult(IEnumerable<VariableData> selectedVariables)
        {
            SelectedVariables = selectedVariables.ToArray();
        }

        public VariableData[] SelectedVariables { get; }
    }
}
