namespace Jalmenex.TransportLevel
{
    /// <summary>
    /// Value type of the parameter that holds the real-time clock of the device: the parameter is
    /// read and written as the text of a date and time.
    /// </summary>
    public sealed class TypeRealTime
    {
        private TypeRealTime()
        {
        }
    }
}
