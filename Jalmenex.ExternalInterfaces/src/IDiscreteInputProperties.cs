namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Settings of a discrete input that a module adds to the scheme; CanFilter tells whether the
    /// device filters the input.
    /// </summary>
    public interface IDiscreteInputProperties : IDynamicElementProperties
    {
        bool CanFilter { get; set; }
    }
}
