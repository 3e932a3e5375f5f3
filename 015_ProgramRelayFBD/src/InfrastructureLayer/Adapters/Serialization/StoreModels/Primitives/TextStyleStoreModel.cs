/*
 * Converts a Nevron text style to plain fields for storage and rebuilds one from them. Alignments,
 * font style and colour are kept as integers, the offset as a PointF, and the font as its name and
 * em size.
 */
using System;
using System.Drawing;

using Nevron;
using Nevron.GraphicsCore;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Primitives;

public class TextStyleStoreModel
{
    public int HorzAlign { get; init; }

    public int VertAlign { get; init; }

    public PointF TextOffset { get; init; }

    public string FontName { get; init; }

    public float FontSize { get; init; }

    public int FontStyle { get; init; }

    public int TextColor { get; init; }

    internal static TextStyleStoreModel From(NTextStyle textStyle)
    {
        // A null input throws ArgumentNullException before any field is read.
        if (textStyle == null)
        {
            throw new ArgumentNullException(nameof(textStyle));
        }

        // Only a solid NColorFillStyle keeps its colour. Any other fill stores 0, which
        // CreateTextStyle reads back through Color.FromArgb(0) as transparent black.
        return new TextStyleStoreModel
        {
            HorzAlign = (int)textStyle.StringFormatStyle.HorzAlign,
            VertAlign = (int)textStyle.StringFormatStyle.VertAlign,
            TextOffset = new PointF(textStyle.Offset.X.Value, textStyle.Offset.Y.Value),
            FontSize = textStyle.FontStyle.EmSize.Value,
            TextColor = textStyle.FillStyle is NColorFillStyle ? ((NColorFillStyle)textStyle.FillStyle).Color.ToArgb() : 0,
            FontName = textStyle.FontStyle.Name,
            FontStyle = (int)textStyle.FontStyle.Style
        };
    }

    public NTextStyle CreateTextStyle()
    {
        // The font style integer goes through Enum.ToObject, so combined flags such as Bold and
        // Italic (3) round-trip intact.
        var textStyle = new NTextStyle(
            new NFontStyle(FontName, FontSize, (System.Drawing.FontStyle)Enum.ToObject(typeof(System.Drawing.FontStyle), FontStyle)),
            Color.FromArgb(TextColor))
        {
            StringFormatStyle =
            {
                HorzAlign = (HorzAlign)Enum.ToObject(typeof(HorzAlign), HorzAlign),
                VertAlign = (VertAlign)Enum.ToObject(typeof(VertAlign), VertAlign)
            }
        };
        textStyle.Offset = new NPointL(TextOffset.X, TextOffset.Y);

        return textStyle;
    }
}
