/*
 * Data bits per character on an RS-485 line: seven or eight.
 */
namespace Jalmenex.InterfaceRs485
{
    public enum Rs485DataBits
    {
        Seven,
        Eight
    }
}
