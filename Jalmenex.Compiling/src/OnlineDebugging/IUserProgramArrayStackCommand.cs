namespace Jalmenex.Compiling.OnlineDebugging
{
    /// <summary>
    /// A stack command on elements of an array.
    /// </summary>
    public interface IUserProgramArrayStackCommand : IUserProgramStackCommand
    {
    }
}
