/*
 * Parses an SVG resource once into a document and renders it to bitmaps on demand. FromResource is
 * the only way to build an instance, and it rejects null input.
 */
using System;
using System.Drawing;
using System.IO;
using ProgramRelayFBD.DomainLayer.Factories;
using Svg;

namespace ProgramRelayFBD.InfrastructureLayer
{
    public sealed class SvgImageFactory : IImageFactory
    {
        private readonly SvgDocument _svgDocument;

        private SvgImageFactory(SvgDocument svgDocument)
        {
            _svgDocument = svgDocument;
        }

        public static SvgImageFactory FromResource(byte[] imageResource)
        {
            if (imageResource == null)
                throw new ArgumentNullException(nameof(imageResource));

            using var stream = new MemoryStream(imageResource);
            return new SvgImageFactory(SvgDocument.Open<SvgDocument>(stream));
        }

        public Bitmap CreateImageByHeight(int height)
        {
            // A zero width makes the SVG library derive the width from the height and the
            // document's aspect ratio.
            return _svgDocument.Draw(0, height);
        }

        public SizeF GetOriginalSize()
        {
            // The size comes from the view box, not from any width or height attributes.
            return new SizeF(this._svgDocument.ViewBox.Width, this._svgDocument.ViewBox.Height);
        }
    }
}
