/*
 * Sensor types with explicit values that are not contiguous: Resistance 0, Current 11, Voltage 14.
 * Only these three numbers cast to defined members. Each carries a description key, and Resistance
 * additionally has DeviceBrowsable entries with IsNegative set.
 */
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Attributes;

namespace ProgramRelayFBD
{
    public enum EnumTypeSensor
    {
	    [MyDescription("String306")]	Current = 11,
	    [MyDescription("String305")]	Voltage = 14,
	    /// <summary>
	    /// Eleven DeviceBrowsable entries, one per DevValue listed below, all marked IsNegative;
	    /// Current and Voltage have none.
	    /// </summary>
	    [MyDescription("String556")]
	    [Jalmenex.ProgrammableRelay.Attributes.DeviceBrowsable(DevValue = "PR120a", IsNegative = true)]
	    [Jalmenex.ProgrammableRelay.Attributes.DeviceBrowsable(DevValue = "PR100EA1", IsNegative = true)]
	    [Jalmenex.ProgrammableRelay.Attributes.DeviceBrowsable(DevValue = "PR100EA2", IsNegative = true)]
	    [Jalmenex.ProgrammableRelay.Attributes.DeviceBrowsable(DevValue = "PR100EA3", IsNegative = true)]
	    [Jalmenex.ProgrammableRelay.Attributes.DeviceBrowsable(DevValue = "PR100EA4", IsNegative = true)]
	    [Jalmenex.ProgrammableRelay.Attributes.DeviceBrowsable(DevValue = "PR100FA1", IsNegative = true)]
	    [Jalmenex.ProgrammableRelay.Attributes.DeviceBrowsable(DevValue = "PR100FA2", IsNegative = true)]
	    [Jalmenex.ProgrammableRelay.Attributes.DeviceBrowsable(DevValue = "PR100FA3", IsNegative = true)]
	    [Jalmenex.ProgrammableRelay.Attributes.DeviceBrowsable(DevValue = "PR100FA4", IsNegative = true)]
	    [Jalmenex.ProgrammableRelay.Attributes.DeviceBrowsable(DevValue = "PR120ac", IsNegative = true)]
	    [Jalmenex.ProgrammableRelay.Attributes.DeviceBrowsable(DevValue = "AUTOMAT", IsNegative = true)]
	    Resistance = 0,
    }
}
