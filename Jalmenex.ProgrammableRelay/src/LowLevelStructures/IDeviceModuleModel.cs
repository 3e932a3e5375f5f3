namespace Jalmenex.ProgrammableRelay.LowLevelStructures
{
    /// <summary>
    /// An extension module of a series 200 device as the project keeps it.
    /// </summary>
    public interface IDeviceModuleModel
    {
        string Name { get; }
    }
}
