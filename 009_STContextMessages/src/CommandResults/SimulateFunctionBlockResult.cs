/*
 * Returns the simulation variables and the uint time intervals of a function block simulation,
 * each exposed as a fixed copy.
 */
using CommandProcessor;
using System.Collections.Generic;
using System.Linq;

namespace STContext.Messages.CommandResults
{
    public class SimulateFunctionBlockResult : CommandResult
    {
        public SimulationVariable[] Variables { get; }
        public IReadOnlyCollection<uint> TimeIntervals { get; }
        public SimulateFunctionBlockResult(IEnumerable<SimulationVariable> functionBlockVariables, IEnumerable<uint> timeIntervals)
        {
            // Time intervals are copied before variables; a null for either throws
            // ArgumentNullException from ToArray.
            TimeIntervals = timeIntervals.ToArray();
            Variables = functionBlockVariables.ToArray();
        }
    }
}
