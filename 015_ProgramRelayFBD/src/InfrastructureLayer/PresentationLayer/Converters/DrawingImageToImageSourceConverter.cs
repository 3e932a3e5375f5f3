/*
 * Turns a System.Drawing.Image into a frozen WPF BitmapImage by saving it as PNG into a memory
 * stream and decoding that stream; any other value gives null.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Converters;

/// <summary>
/// Shows a Windows Forms image (the status image or the program's icon) in a WPF Image.
/// </summary>
public sealed class DrawingImageToImageSourceConverter : IValueConverter
{
    public object? Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is not System.Drawing.Image image)
        {
            return null;
        }

        using var stream = new MemoryStream();
        image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
        // Save leaves the position at the end, and the decoder reads from the current position.
        stream.Position = 0;
        var bitmap = new BitmapImage();
        bitmap.BeginInit();
        // OnLoad decodes the whole stream during EndInit, so the stream can be disposed when the
        // method returns.
        bitmap.CacheOption = BitmapCacheOption.OnLoad;
        bitmap.StreamSource = stream;
        bitmap.EndInit();
        bitmap.Freeze();
        return bitmap;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
