/*
 * Builds the drawing primitives that make up a block: rectangles, plain lines, pin lines coloured
 * by data type, and text aligned left, right or centre. The constructor is private, so callers
 * share the single Instance, and the class keeps no fields. All text goes through BuildText, which
 * draws black text in the given font, vertically centred, with only the horizontal alignment
 * varying. Title text carries the name in TitlePrimitiveName.
 */
using System;
using System.Drawing;
using Nevron;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.Factories
{
    /// <summary>
    /// Строит примитивы блоков: рамки, линии, надписи и выводы.
    /// </summary>
    [Serializable]
    public sealed class ElementBuilder
    {
        /// <summary>
        /// Имя надписи с обозначением блока.
        /// </summary>
        internal const string TitlePrimitiveName = "textTitle";

        /// <summary>
        /// This is the only instance because the constructor is private. The class has no fields,
        /// so sharing it carries no state between callers.
        /// </summary>
        public static readonly ElementBuilder Instance = new ElementBuilder();

        private ElementBuilder()
        {
        }

        /// <summary>
        /// Takes the location and size from the bounds. For example, bounds (0, 0, 10, 5) give a 10
        /// by 5 rectangle at the origin.
        /// </summary>
        public NPrimitiveModel BuildRectanglePrimitive(NRectangleF bounds)
        {
            return new NRectanglePath(bounds.Location, bounds.Size);
        }

        public NPrimitiveModel BuildLinePrimitive(float startX, float startY, float endX, float endY)
        {
            return new NLinePath(startX, startY, endX, endY);
        }

        /// <summary>
        /// Линия вывода блока; её цвет говорит о типе данных вывода, а идентификатор связывает
        /// её с портом.
        /// </summary>
        public NMyLinePath BuildPinLinePrimitive(float startX, float startY, float endX, float endY, string name, VariableType type, Guid uniqueId)
        {
            // The same stroke object is given as both the current and the default stroke, so both
            // start in the colour of the variable type.
            var strokeStyle = new NStrokeStyle(NativeMethods.GetColorFromVariableType(type));
            return new NMyLinePath(startX, startY, endX, endY)
            {
                Name = name,
                UniqueId = uniqueId,
                Style = new Connector.NMyStyle { StrokeStyle = strokeStyle, DefaultStrokeStyle = strokeStyle }
            };
        }

        /// <summary>
        /// Input labels are left-aligned in the block font.
        /// </summary>
        public NPrimitiveModel BuildInputTextPrimitive(string text, NRectangleF bounds)
        {
            return BuildText(text, bounds, ElementBlock.FontName, ElementBlock.FontSize, HorzAlign.Left);
        }

        /// <summary>
        /// Output labels are right-aligned, so they end at the block's right edge.
        /// </summary>
        public NPrimitiveModel BuildOutputTextPrimitive(string text, NRectangleF bounds)
        {
            return BuildText(text, bounds, ElementBlock.FontName, ElementBlock.FontSize, HorzAlign.Right);
        }

        /// <summary>
        /// Надпись со значением входа, которое задаётся в свойствах блока; стоит справа в строке
        /// входа.
        /// </summary>
        public NPrimitiveModel BuildInputValuePrimitive(string name, NPrimitiveModel inputTextPrimitive)
        {
            // Starts with empty text and takes the bounds of the input label it belongs to, so it
            // occupies the same row as that label.
            return new AutoTextPrimitive(string.Empty, inputTextPrimitive.Bounds) { Name = name };
        }

        /// <summary>
        /// Обозначение блока в его верхней строке.
        /// </summary>
        public NPrimitiveModel BuildIdentificatorPrimitive(string text, NRectangleF bounds, string fontName, float fontSize)
        {
            var primitive = BuildText(text, bounds, fontName, fontSize, HorzAlign.Center);
            // The fixed name tells the title apart from the block's other text primitives.
            primitive.Name = TitlePrimitiveName;
            return primitive;
        }

        public NPrimitiveModel BuildTitleTextPrimitive(string text, NRectangleF bounds, string fontName, float fontSize)
        {
            // Same as the identificator, so the result is also named with TitlePrimitiveName.
            return BuildIdentificatorPrimitive(text, bounds, fontName, fontSize);
        }

        private static NTextPrimitive BuildText(string text, NRectangleF bounds, string fontName, float fontSize, HorzAlign align)
        {
            return new NTextPrimitive(text, bounds)
            {
                Style = new NStyle
                {
                    TextStyle = new NTextStyle(new NFontStyle(fontName, fontSize), Color.Black)
                    {
                        StringFormatStyle = { HorzAlign = align, VertAlign = VertAlign.Center }
                    }
                }
            };
        }
    }
}
