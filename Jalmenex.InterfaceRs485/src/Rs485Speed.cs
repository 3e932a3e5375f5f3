namespace Jalmenex.InterfaceRs485
{
    /// <summary>
    /// Baud rate of an RS-485 interface, in bits per second.
    /// </summary>
    public enum Rs485Speed
    {
        Bps1200,
        Bps2400,
        Bps4800,
        Bps9600,
        Bps14400,
        Bps19200,
        Bps28800,
        Bps38400,
        Bps57600,
        Bps115200
    }
}
