/*
 * Starts an external process by file name with any number of arguments.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    public interface IStartProcessService
    {
        public void StartProcess(string fileName, params string[] arguments);
    }
}
