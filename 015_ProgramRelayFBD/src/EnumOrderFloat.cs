/*
 * Two float orders, Default 0 and Reverse 1, each with a description key.
 */
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD
{
    public enum EnumOrderFloat
    {
	    [MyDescription("String297")] Default = 0,
	    [MyDescription("String298")] Reverse = 1
    }
}
