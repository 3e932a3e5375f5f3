/*
 * Command result carrying a fixed array of network variable records, built from whatever sequence
 * the caller supplies.
 */
using System.Collections.Generic;
using System.Linq;
using CommandProcessor;
using ProgramRelayFbd.Messages.Cloud;

namespace ProgramRelayFbd.Messages.CommandResults.Cloud
{
    public class GetNetworkVariablesResult : CommandResult
    {
        public NetworkVariableData[] Variables { get; private set; }

        public GetNetworkVariablesResult(IEnumerable<NetworkVariableData> variables)
        {
            // ToArray copies the sequence into a new array, so adding or removing items in the
            // source later leaves Variables unchanged; a null argument throws.
            this.Variables = variables.ToArray();
        }
    }
}
