// Stands in for WPF's Color, BitmapImage and TextWrapping (PresentationCore): plain values. A
// BitmapImage keeps the stream it is given; nothing decodes or draws it without a renderer.
using System.ComponentModel;
using System.IO;

namespace System.Windows
{
    public enum TextWrapping
    {
        WrapWithOverflow = 0,
        NoWrap = 1,
        Wrap = 2
    }
}

namespace System.Windows.Media
{
    public struct Color
    {
        public byte A { get; set; }

        public byte R { get; set; }

        public byte G { get; set; }

        public byte B { get; set; }

        public static Color FromRgb(byte r, byte g, byte b)
        {
            return new Color { A = 255, R = r, G = g, B = b };
        }
    }
}

namespace System.Windows.Media.Imaging
{
    public enum BitmapCacheOption
    {
        Default = 0,
        OnDemand = 0,
        OnLoad = 1,
        None = 2
    }

    public sealed class BitmapImage : Animation.Animatable, ISupportInitialize
    {
        public Stream StreamSource { get; set; }

        public BitmapCacheOption CacheOption { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        protected override Freezable CreateInstanceCore()
        {
            return new BitmapImage();
        }
    }
}
