namespace Jalmenex.DeviceContainersVer2.ValueObjects
{
    /// <summary>
    /// How a parameter's value is shown and entered. Names that stand for the same mapping share
    /// its value.
    /// </summary>
    public enum MappingTypeEnum
    {
        None = 0,
        Decimal = None,
        Hex = 2,
        Binary = 3,
        Enum = 4,
        Bitmask = 5,
        IpAddress = 6,
        MantissaExponent = 7,
        StringValue = 8,
        Seconds = 9,
        Milliseconds = 10,
        U16Hours = 11,

        Dec = Decimal,
        HexNumber = Hex,
        Unsigned = Hex,
        Bin = Binary,
        BitMask = Bitmask
    }
}
