using Jalmenex.ProgrammableRelay;

namespace Jalmenex.Compiling
{
    /// <summary>
    /// How the elements of the program are built for a purpose: writing to the device, simulation
    /// or online debugging.
    /// </summary>
    public interface ICompilerState
    {
        void HandleStartBuilding();

        void HandleBuildElement(IBuildingElement element, ProgramCode program, ICompiler compiler);

        void HandleFinishBuilding();
    }
}
