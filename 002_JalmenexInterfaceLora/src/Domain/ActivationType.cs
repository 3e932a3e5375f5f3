/*
 * The two LoRaWAN activation modes: over-the-air activation and activation by personalization.
 */
namespace Jalmenex.InterfaceLora.Domain
{
    internal enum ActivationType
    {
        OTAA,
        ABP
    }
}
