/*
 * Declares a single parameterless action that callers invoke through Execute.
 */
namespace ProgramRelayFBD
{
    public interface ICommand
    {
        void Execute();
    }
}
