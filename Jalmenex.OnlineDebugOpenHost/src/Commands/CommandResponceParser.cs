using System;
using System.Linq;

namespace Jalmenex.OnlineDebugOpenHost.Commands
{
    /// <summary>
    /// Reads the answers of the relay to debug commands.
    /// </summary>
    /// <remarks>
    /// A request is the command code and its arguments. The answer repeats the code, adds the
    /// status and then the data; a code with the top bit set means the relay does not know the
    /// command.
    /// </remarks>
    public sealed class CommandResponceParser
    {
        private const byte NotAcceptedFlag = 0x80;

        /// <summary>
        /// Returns the data of a successful answer.
        /// </summary>
        public byte[] Parse(byte commandCode, byte[] response)
        {
            if (response == null || response.Length < 1)
                throw new InvalidResponseException();
            if (response[0] == (commandCode | NotAcceptedFlag))
                throw new CommandNotAcceptedException(commandCode);
            if (response[0] != commandCode || response.Length < 2)
                throw new InvalidResponseException();

            var status = (DebugCommandStatus)response[1];
            if (status != DebugCommandStatus.Success)
                throw new DebugCommandException(status);

            return response.Skip(2).ToArray();
        }
    }
}
