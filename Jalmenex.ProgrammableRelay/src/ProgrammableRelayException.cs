using System;

namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// Thrown when the program cannot be built or written for the device, with the reason for
    /// the user.
    /// </summary>
    [Serializable]
    public class ProgrammableRelayException : Exception
    {
        public ProgrammableRelayException()
        {
        }

        public ProgrammableRelayException(string message)
            : base(message)
        {
        }
    }
}
