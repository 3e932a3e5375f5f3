/*
 * Stop bits after each character on an RS-485 line: one or two.
 */
namespace Jalmenex.InterfaceRs485
{
    public enum Rs485StopBitsCount
    {
        One,
        Two
    }
}
