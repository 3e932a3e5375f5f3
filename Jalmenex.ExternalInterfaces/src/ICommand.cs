namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// An action that runs on demand, e.g. a deployment step.
    /// </summary>
    public interface ICommand
    {
        void Execute();
    }

    /// <summary>
    /// An action that runs on demand with an argument.
    /// </summary>
    public interface ICommand<in T>
    {
        void Execute(T argument);
    }
}
