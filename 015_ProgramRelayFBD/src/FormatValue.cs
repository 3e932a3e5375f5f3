/*
 * Two value display formats: unsigned 32-bit integer (default, value 0) or hexadecimal.
 */
namespace ProgramRelayFBD
{
    using System;
    using System.Resources;

    public enum FormatValue
    {
        [MyDescription("String217")]
        UInt32,
        [MyDescription("String214")]
        Hex
    }
}
