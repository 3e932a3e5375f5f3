/*
 * Defines a two-way byte conversion for simulated float values. The shared default implementation
 * returns the input array itself in both directions, so callers receive the same array, not a
 * copy.
 */
namespace ProgramRelayFBD.Helper
{
    public abstract class BaseSimulateFloatValueConverter
    {
        private static readonly DefaultFloatConverter _defaultFloatConverter = new DefaultFloatConverter();

        internal static DefaultFloatConverter DefaultFloatConverter => _defaultFloatConverter;

        internal abstract byte[] ConvertFrom(byte[] value);

        internal abstract byte[] ConvertTo(byte[] value);
    }

    internal sealed class DefaultFloatConverter : BaseSimulateFloatValueConverter
    {
        internal override byte[] ConvertFrom(byte[] value)
        {
            return value;
        }

        internal override byte[] ConvertTo(byte[] value)
        {
            return value;
        }
    }
}
