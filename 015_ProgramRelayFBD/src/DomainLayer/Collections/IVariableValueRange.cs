namespace ProgramRelayFBD.DomainLayer.Collections
{
    /// <summary>
    /// Variable whose values are bounded by the type of its place in a device.
    /// </summary>
    public interface IVariableValueRange
    {
        TResult GetMaximumValue<TResult>();
    }
}
