using System;

namespace Jalmenex.OnlineDebugOpenHost
{
    /// <summary>
    /// The relay does not know the debug command, as with firmware older than online debugging.
    /// </summary>
    public class CommandNotAcceptedException : Exception
    {
        public CommandNotAcceptedException(byte commandCode)
            : base($"Прибор не принял команду отладки {commandCode}.")
        {
        }
    }
}
