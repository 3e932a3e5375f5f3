/*
 * Runs an update from the given address against the main window and returns a bool.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    public interface IRunUpdateService
    {
        bool Run(string address, IWindow mainForm);
    }
}
