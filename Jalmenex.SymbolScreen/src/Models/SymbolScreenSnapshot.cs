/*
 * Holds a back light setting with brightness and contrast values; they are set only through the
 * constructor, which checks no ranges, and have no setters.
 */
using Jalmenex.SymbolScreen.Enums;

namespace Jalmenex.SymbolScreen.Models
{
    /// <summary>
    /// Saved form of the symbol screen settings.
    /// </summary>
    public sealed class SymbolScreenSnapshot
    {
        public SymbolScreenSnapshot(BackLight backLight, int brightness, int contrast)
        {
            BackLight = backLight;
            Brightness = brightness;
            Contrast = contrast;
        }

        public BackLight BackLight { get; }

        public int Brightness { get; }

        public int Contrast { get; }
    }
}
