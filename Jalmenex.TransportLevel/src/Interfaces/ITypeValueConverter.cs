namespace TransportLevel.Interfaces
{
    /// <summary>
    /// Converts values of one parameter type between their text and the bytes the device
    /// exchanges; the device hands one out per type to the add-ons that program it.
    /// </summary>
    public interface ITypeValueConverter
    {
    }
}
