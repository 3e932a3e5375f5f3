using System.Drawing;

namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Images that messages and notifications show beside their text.
    /// </summary>
    public static class JalmenexSystemImages
    {
        public static Image Error { get; } = SystemIcons.Error.ToBitmap();

        public static Image Exclamation { get; } = SystemIcons.Exclamation.ToBitmap();

        public static Image Information { get; } = SystemIcons.Information.ToBitmap();
    }
}
