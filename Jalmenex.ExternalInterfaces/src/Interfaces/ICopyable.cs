namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// Settings that can be copied onto other settings of the same kind, as when an input or
    /// output of a module is made again for another device.
    /// </summary>
    public interface ICopyable
    {
        void CopyTo(object target);
    }
}
