/*
 * String constants for four device-level parameter names, kept in one place so every use shares
 * the same literal.
 */
namespace Jalmenex.InterfaceLora.Domain
{
    internal static class DeviceParameterName
    {
        public const string Address = "d.Adr";
        public const string Attempts = "d.rPt";
        public const string Period = "d.Prd";
        public const string Timeout = "d.ti";
    }
}
