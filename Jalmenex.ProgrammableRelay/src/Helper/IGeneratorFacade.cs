namespace Jalmenex.ProgrammableRelay.Helper
{
    /// <summary>
    /// What the parts that build the structures of a program know of the device it is built for.
    /// </summary>
    public interface IGeneratorFacade
    {
        DeviceDescription DeviceDescription { get; }
    }
}
