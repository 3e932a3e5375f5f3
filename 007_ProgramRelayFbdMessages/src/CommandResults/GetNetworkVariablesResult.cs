/*
 * Carries a set of network variables as a command result; the constructor copies the given
 * sequence into an array straight away.
 */
using CommandProcessor;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFbd.Messages.CommandResults
{
    public class GetNetworkVariablesResult : CommandResult
    {
        public GetNetworkVariablesResult(IEnumerable<NetworkVariableData> variables)
        {
            // ToArray enumerates the sequence now, so later changes to the source collection don't
            // show here; a null argument throws ArgumentNullException.
            Variables = variables.ToArray();
        }
        public NetworkVariableData[] Variables { get; }
    }
}
