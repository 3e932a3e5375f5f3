/*
 * Loads a visualization module from a file by class name, and later disposes it.
 */
namespace ProgramRelayFBD.ApplicationLayer
{
    using Jalmenex.ExternalInterfaces;

    public interface ILoadVisualizationModuleService
    {
        IModuleVisualization LoadVisualizationModule(string fileName, string nameClass);

        void DisposeVisualizationModule();
    }
}
