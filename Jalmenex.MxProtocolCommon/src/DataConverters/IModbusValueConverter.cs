namespace Jalmenex.MxProtocolCommon.DataConverters
{
    /// <summary>
    /// Converts a value to the bytes of holding registers and back. The bytes go in register order,
    /// the high byte of each register first.
    /// </summary>
    public interface IModbusValueConverter<T>
    {
        T Convert(byte[] data);

        byte[] ConvertBack(T value);
    }
}
