/*
 * Value display format with two members, UInt32 and Hex. Each member's description is named by a
 * resource string.
 */
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.Models
{
    public enum FormatValue
    {
        [MyDescription(nameof(Resources.String217))]
        UInt32 = 0,

        [MyDescription(nameof(Resources.String214))]
        Hex = 1
    }
}
