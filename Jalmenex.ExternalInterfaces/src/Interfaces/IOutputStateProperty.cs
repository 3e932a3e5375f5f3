namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// Properties of an output that tell from the value of the output whether it is on; the output
    /// element shows its on/off look by them while the program is simulated.
    /// </summary>
    public interface IOutputStateProperty
    {
        bool IsOn(byte[] simulationValue);
    }
}
