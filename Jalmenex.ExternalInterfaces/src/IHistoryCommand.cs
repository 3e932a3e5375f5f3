namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// A change that the undo history can do again and undo; false means that it could not, and
    /// the command does not move to the other stack.
    /// </summary>
    public interface IHistoryCommand
    {
        bool Execute();

        bool UnExecute();
    }
}
