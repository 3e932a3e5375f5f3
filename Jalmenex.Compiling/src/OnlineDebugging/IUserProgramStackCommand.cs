namespace Jalmenex.Compiling.OnlineDebugging
{
    /// <summary>
    /// A command on the stack of the user program at one of its instructions, for one pin of the
    /// scheme.
    /// </summary>
    public interface IUserProgramStackCommand : IUserProgramCommand
    {
        /// <summary>
        /// Number of the instruction before which the command is run.
        /// </summary>
        long NextInstructionNumber { get; }

        IOnlineDebugPinShape PinShape { get; }
    }
}
