namespace Jalmenex.ProgrammableRelay.LowLevelStructures
{
    /// <summary>
    /// The settings of an extension module that the program gives it.
    /// </summary>
    public abstract class BaseModuleParameters
    {
    }
}
