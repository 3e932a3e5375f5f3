using System.Drawing;
using System.Drawing.Imaging;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.JsonConverters;

/// <summary>
/// Stores an image as a base64 string of PNG bytes.
/// </summary>
public sealed class ImageConverter : JsonConverter<Image>
{
    public override Image? Read(
        ref Utf8JsonReader reader,
        Type typeToConvert,
        JsonSerializerOptions options)
    {
        // A JSON null is rejected; a non-string token or invalid base64 also throws.
        // The stream stays open for the image's lifetime, as Image.FromStream requires.
        var memoryStream = new MemoryStream(
            Convert.FromBase64String(reader.GetString()
                                     ?? throw new JsonException()));
        return Image.FromStream(memoryStream);
    }

    public override void Write(
        Utf8JsonWriter writer,
        Image value,
        JsonSerializerOptions options)
    {
        using var stream = new MemoryStream();
        // Every image is written as PNG, whatever format it was loaded from.
        value.Save(stream, ImageFormat.Png);
        writer.WriteStringValue(Convert.ToBase64String(stream.ToArray()));
    }
}
