/*
 * Describes the device itself as a command result: its name, numeric address, network variables
 * and the two flags IsElderByteForward and IsElderRegForward. Everything except the variables is
 * stored as passed.
 */
using CommandProcessor;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFbd.Messages.CommandResults
{
    public class GetSelfDeviceResult : CommandResult
    {
        public GetSelfDeviceResult(
            string name,
            int address,
            IEnumerable<NetworkVariableData> variables,
            bool isElderByteForward,
            bool isElderRegForward)
        {
            Name = name;
            Address = address;
            // ToArray enumerates the variables at once into a new array, so later changes to the
            // source don't show here; a null sequence throws ArgumentNullException.
            Variables = variables.ToArray();
            IsElderByteForward = isElderByteForward;
            IsElderRegForward = isElderRegForward;
        }
        public string Name { get; }
        public int Address { get; }
        public NetworkVariableData[] Variables { get; }

        public bool IsElderByteForward { get; }
        public bool IsElderRegForward { get; }
    }
}
