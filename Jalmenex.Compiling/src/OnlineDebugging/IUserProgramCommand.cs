using System.Collections.Generic;

namespace Jalmenex.Compiling.OnlineDebugging
{
    /// <summary>
    /// A command that the user program of the device runs while it is debugged online.
    /// </summary>
    public interface IUserProgramCommand
    {
        /// <summary>
        /// The bytes of the command as the device reads them.
        /// </summary>
        IEnumerable<byte> Pack();

        /// <summary>
        /// Called once the device has taken the command.
        /// </summary>
        void GoToAcceptedState();
    }
}
