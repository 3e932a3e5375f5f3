/*
 * Returns the first free register and bit as a command result; both are unsigned, so negative
 * positions can't be expressed.
 */
using CommandProcessor;

namespace ProgramRelayFbd.Messages.CommandResults.Master
{
    public sealed class GetFirstAvailableRegisterResult : CommandResult
    {
        public GetFirstAvailableRegisterResult(uint register, uint bit)
        {
            Register = register;
            Bit = bit;
        }
        public uint Register { get; }
        public uint Bit { get; }
    }
}
