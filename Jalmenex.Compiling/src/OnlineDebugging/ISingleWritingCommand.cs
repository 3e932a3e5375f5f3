namespace Jalmenex.Compiling.OnlineDebugging
{
    /// <summary>
    /// A writing command that is sent once; a fixed writing command is sent in each block.
    /// </summary>
    public interface ISingleWritingCommand : IUserProgramCommand
    {
    }
}
