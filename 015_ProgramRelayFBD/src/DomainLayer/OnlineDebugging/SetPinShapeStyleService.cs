/*
 * Switches an online-debugging pin shape between four visual states by rewriting its fill, text
 * and stroke styles and its image factory. The three text styles are built once per service with
 * the block font and then shared by every pin they are given to. Fill styles are created anew on
 * each call. The service keeps no per-pin state, so the caller decides the order of calls.
 */
using System;
using System.Drawing;
using Nevron.GraphicsCore;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.Simulation;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging
{
    public sealed class SetPinShapeStyleService
    {
        /// <summary>
        /// Shared instance: changing it changes every pin currently in the default state.
        /// </summary>
        private readonly NTextStyle _defaultTextStyle;
        private readonly NTextStyle _fixedTextStyle;
        private readonly NTextStyle _partiallyFixedTextStyle;
        private readonly IImageFactory _fixedPinImageFactory;
        private readonly IImageFactory _partiallyFixedPinImageFactory;

        /// <summary>
        /// Being static, this one blue stroke of width 1 is shared by the partially fixed pins of
        /// every service instance.
        /// </summary>
        private static readonly NStrokeStyle PartialFixStroke = new NStrokeStyle(1f, Color.Blue);
        private static readonly NStrokeStyle NoStroke = NativeMethods.StrokeEmpty;

        /// <summary>
        /// Both factories are required, and null throws ArgumentNullException.
        /// </summary>
        public SetPinShapeStyleService(IImageFactory svgImageFactory, IImageFactory partiallyFixedPinImageFactory)
        {
            _fixedPinImageFactory = svgImageFactory ?? throw new ArgumentNullException(nameof(svgImageFactory));
            _partiallyFixedPinImageFactory = partiallyFixedPinImageFactory ??
                                             throw new ArgumentNullException(nameof(partiallyFixedPinImageFactory));

            _defaultTextStyle = new NTextStyle(new NFontStyle(ElementBlock.FontName, ElementBlock.FontSize))
            {
                FillStyle = new NColorFillStyle(Color.Black)
            };

            _fixedTextStyle = new NTextStyle(new NFontStyle(ElementBlock.FontName, ElementBlock.FontSize))
            {
                FillStyle = new NColorFillStyle(Color.White)
            };

            _partiallyFixedTextStyle = new NTextStyle(new NFontStyle(ElementBlock.FontName, ElementBlock.FontSize))
            {
                FillStyle = new NColorFillStyle(Color.Blue)
            };
        }

        public void SwitchToDefaultState(ShapeValue pinShape)
        {
            pinShape.Style.FillStyle = new NColorFillStyle(NativeMethods.backgroundColorDefault);
            pinShape.Style.TextStyle = _defaultTextStyle;
            pinShape.Style.StrokeStyle = NoStroke;
            // Clearing ImageFactory removes any image set by the fix or partial-fix state.
            pinShape.ImageFactory = null;
        }

        public void SwitchToFixState(ShapeValue pinShape)
        {
            pinShape.Style.FillStyle = new NColorFillStyle(Color.Blue);
            pinShape.Style.TextStyle = _fixedTextStyle;
            pinShape.Style.StrokeStyle = NoStroke;
            pinShape.ImageFactory = _fixedPinImageFactory;
        }

        /// <summary>
        /// Only the fill and stroke change. The text style and image factory from the previous
        /// state stay, so a fixed pin keeps its white text and image on a yellow fill.
        /// </summary>
        public void SwitchToWaitingState(ShapeValue pinShape)
        {
            pinShape.Style.FillStyle = new NColorFillStyle(Color.Yellow);
            pinShape.Style.StrokeStyle = NoStroke;
        }

        /// <summary>
        /// White fill with blue text and outline, the inverse of the fixed state's blue fill with
        /// white text.
        /// </summary>
        public void SwitchToPartialFixState(ShapeValue pinShape)
        {
            pinShape.Style.FillStyle = new NColorFillStyle(Color.White);
            pinShape.Style.TextStyle = _partiallyFixedTextStyle;
            pinShape.Style.StrokeStyle = PartialFixStroke;
            pinShape.ImageFactory = _partiallyFixedPinImageFactory;
        }
    }
}
