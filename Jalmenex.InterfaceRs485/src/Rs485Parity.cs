/*
 * Parity setting of an RS-485 interface: none, even or odd.
 */
namespace Jalmenex.InterfaceRs485
{
    public enum Rs485Parity
    {
        None,
        Even,
        Odd
    }
}
