/*
 * Data-rate choices DR0 to DR5, numbered 0 to 5 in declaration order.
 */
namespace Jalmenex.InterfaceLora.Domain
{
    internal enum DataRate
    {
        DR0,
        DR1,
        DR2,
        DR3,
        DR4,
        DR5
    }
}
