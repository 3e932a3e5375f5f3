namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Converts a library component file of an older version into the current form.
    /// </summary>
    public interface IOldComponentConverter
    {
        void Convert(string sourceFileName, string destinationFileName);
    }
}
