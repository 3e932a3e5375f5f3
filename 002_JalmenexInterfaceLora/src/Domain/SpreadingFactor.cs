/*
 * LoRa spreading factors SF7 to SF12, numbered 0 to 5 in declaration order.
 */
namespace Jalmenex.InterfaceLora.Domain
{
    internal enum SpreadingFactor
    {
        SF7,
        SF8,
        SF9,
        SF10,
        SF11,
        SF12,
    }
}
