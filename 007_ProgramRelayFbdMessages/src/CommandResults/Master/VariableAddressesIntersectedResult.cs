/*
 * Reports that variable addresses overlap, pairing a message with the Guids of the intersecting
 * variables so the receiver can locate each one; the array is not copied.
 */
using CommandProcessor;
using System;

namespace ProgramRelayFbd.Messages.CommandResults.Master
{
    public sealed class VariableAddressesIntersectedResult : CommandResult
    {
        public VariableAddressesIntersectedResult(string message, Guid[] intersectedVariableGuids)
        {
            Message = message;
            IntersectedVariableGuids = intersectedVariableGuids;
        }

        public string Message { get; }
        public Guid[] IntersectedVariableGuids { get; }
    }
}
