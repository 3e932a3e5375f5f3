namespace Jalmenex.OnlineDebugOpenHost.Commands
{
    /// <summary>
    /// Status that the relay puts into the answer of a debug command.
    /// </summary>
    public enum DebugCommandStatus : byte
    {
        Success = 0,

        /// <summary>
        /// The data of the program cycle is not collected yet; the command may be repeated.
        /// </summary>
        NotReady = 1,

        /// <summary>
        /// The user program does not run.
        /// </summary>
        Blocked = 2,

        /// <summary>
        /// The retained memory was lost, so the relay restarted and forgot the command block.
        /// </summary>
        BackupRAMError = 3,

        ProgramIsChanged = 4,

        /// <summary>
        /// The relay holds no program to give a hash of.
        /// </summary>
        HashIsNotCorrect = 5
    }
}
