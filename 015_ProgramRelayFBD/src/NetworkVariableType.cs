/*
 * Obsolete network variable types with explicit values Uint 2 and Float 4; Float also carries
 * BrowsableFloat.
 */
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD
{
    [System.Obsolete]
    public enum NetworkVariableType
    {
        [MyDescription("String505")]
        Uint = 2,
        [MyDescription("String506")]
        [BrowsableFloat]
        Float = 4
    }
}
