/*
 * Diagram shape bound to an array pin during online debugging. Its text is set to "[...]" in place
 * of element values, and it keeps the array's raw bytes in _values, sized for the declared element
 * type. Debug reads arrive through SetElementsValues. It maps a logical start index through the
 * first index range to a relative position and checks the span. It then copies the bytes in one
 * block, or element by element when the debug element type differs from the declared one. Internal
 * Update methods set the stack byte offset, next instruction number and debug element type, and
 * write commands read the offset and index mapping back through IOnlineDebugArrayPinShape.
 */
using Nevron;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using Jalmenex.Compiling.OnlineDebugging;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Simulation;
using System;
using System.Drawing;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging
{
    public sealed class ArrayShape : ShapeValue, IOnlineDebugArrayPinShape
    {
        private const string ArrayTextFormat = "[...]";

        /// <summary>
        /// Flat element bytes, GetBytesPerElement(ArrayType.ElementType) bytes per element.
        /// </summary>
        private byte[] _values;

        public ArrayType ArrayType { get; }
        public VariableType DebugElementType { get; private set; }
        /// <summary>
        /// Returns the live buffer, not a copy.
        /// </summary>
        public byte[] Values
        {
            get
            {
                return _values;
            }
        }
        /// <summary>
        /// Byte distance of the array from the stack top; added to each element's layout offset
        /// when write commands are built.
        /// </summary>
        public int StackByteOffsetFromTop { get; private set; }

        /// <summary>
        /// Only the first range is used: with range 1..10, logical index 3 maps to 2, and 0 or 11
        /// throws.
        /// </summary>
        public int GetRelativeElementIndex(int logicalIndex)
        {
            var range = ArrayType.Ranges[0];

            if (logicalIndex < range.StartIndex ||
                logicalIndex > range.EndIndex)
            {
                throw new ArgumentOutOfRangeException(
                    nameof(logicalIndex));
            }

            return logicalIndex - range.StartIndex;
        }
        public Guid ShapeId { get; } = Guid.NewGuid();
        /// <summary>
        /// Stays -1 until UpdateNextInstructionNumber is called.
        /// </summary>
        public long NextInstructionNumber { get; private set; } = -1;

        public ArrayShape(
            NRectangleF rect,
            Color textColor,
            VariableType typeValue,
            ArrayType arrayType,
            FormatValue formatValue,
            ICalculateShapeBoundsService calculateShapeBoundsByTextService,
            IValueShapeBackgroundService valueShapeBackgroundService)
            : base(
                  rect,
                  textColor,
                  typeValue,
                  formatValue,
                  calculateShapeBoundsByTextService,
                  valueShapeBackgroundService)
        {
            // An empty rectangle is rejected and reported as an ArgumentNullException.
            if (rect.IsEmpty)
                throw new ArgumentNullException(nameof(rect));

            ArrayType = arrayType;
            DebugElementType = ArrayType.ElementType;

            // Zero-filled buffer; for example, 10 Float elements give 40 bytes.
            _values = new byte[
                ArrayType.GetLength() *
                GetBytesPerElement(ArrayType.ElementType)];

            Style = new NStyle()
            {
                TextStyle = new NTextStyle(
                    new NFontStyle(ElementBlock.FontName, ElementBlock.FontSize),
                    textColor)
                {
                    StringFormatStyle =
                    {
                        HorzAlign = HorzAlign.Left,
                        VertAlign = VertAlign.Bottom
                    }
                },
                StrokeStyle = NativeMethods.StrokeEmpty
            };

            Protection = new NAbilities(AbilitiesMask.Export);
            UpdateValue();
        }

        internal override void UpdateValue()
        {
            SetNewText(ArrayTextFormat);
        }

        /// <summary>
        /// Replaces the buffer with the caller's own array, so later changes to that array show
        /// through Values; the length must equal the current buffer's length.
        /// </summary>
        public override void SetNewValue(byte[] value)
        {
            if (value == null)
            {
                throw new InvalidOperationException("Value can't be null");
            }

            if (_values.Length != value.Length)
            {
                throw new InvalidOperationException("Incorrect array size");
            }

            _values = value;

            UpdateValue();
        }

        /// <summary>
        /// Copies elementsCount elements from the start of arrayElementsValues into the buffer at
        /// the relative start position, then refreshes the text.
        /// </summary>
        public void SetElementsValues(
            byte[] arrayElementsValues,
            int startElementIndex,
            int elementsCount)
        {
            if (arrayElementsValues == null)
            {
                throw new InvalidOperationException();
            }

            var relativeStartIndex = GetRelativeElementIndex(
                startElementIndex);

            ValidateElementsRange(
                relativeStartIndex,
                elementsCount);

            // Matching types mean matching element sizes, so one block copy covers the whole span:
            // 3 Float elements at relative index 2 land at bytes 8 to 19.
            if (DebugElementType == ArrayType.ElementType)
            {
                var displayElementSize = GetBytesPerElement(
                    ArrayType.ElementType);

                Buffer.BlockCopy(
                    src: arrayElementsValues,
                    srcOffset: 0,
                    dst: _values,
                    dstOffset: relativeStartIndex * displayElementSize,
                    count: elementsCount * displayElementSize);

                UpdateValue();

                return;
            }

            // The types differ, so their sizes may differ and each element is copied on its own.
            CopyDebugValuesToDisplayValues(
                arrayElementsValues,
                relativeStartIndex,
                elementsCount);

            UpdateValue();
        }

        internal void UpdateNextInstructionNumber(long value)
        {
            NextInstructionNumber = value;
        }

        internal void UpdateStackByteOffsetFromTop(int value)
        {
            StackByteOffsetFromTop = value;
        }

        internal void UpdateDebugElementType(
            VariableType value)
        {
            DebugElementType = value;
        }

        /// <summary>
        /// Source elements lie debugElementSize bytes apart and target elements displayElementSize
        /// bytes apart, and each copy takes displayElementSize bytes from the start of a source
        /// element. Example: Bool display elements (1 byte) filled from Dword debug data (4 bytes)
        /// take source bytes 0, 4, 8 and so on.
        /// </summary>
        private void CopyDebugValuesToDisplayValues
            (
            byte[] arrayElementsValues,
            int startElementIndex,
            int elementsCount)
        {
            var displayElementSize = GetBytesPerElement(
                ArrayType.ElementType);

            var debugElementSize = GetBytesPerElement(
                DebugElementType);

            for (var i = 0; i < elementsCount; i++)
            {
                var bufferOffset = i * debugElementSize;

                var displayOffset =
                    (startElementIndex + i) * displayElementSize;

                Buffer.BlockCopy(
                    src: arrayElementsValues,
                    srcOffset: bufferOffset,
                    dst: _values,
                    dstOffset: displayOffset,
                    count: displayElementSize);
            }
        }

        /// <summary>
        /// Requires a positive count and start + count no greater than the length, tested as start
        /// &gt; length - count. With length 10, start 8 and count 3, 8 &gt; 7 throws.
        /// </summary>
        private void ValidateElementsRange(
            int relativeStartElementIndex,
            int elementsCount)
        {
            if (elementsCount <= 0 ||
                relativeStartElementIndex >
                ArrayType.GetLength() - elementsCount)
            {
                throw new ArgumentOutOfRangeException(
                    nameof(elementsCount));
            }
        }

        /// <summary>
        /// Same size table as ArrayDebugValue: 1, 2 or 4 bytes, and any other type throws.
        /// </summary>
        private static int GetBytesPerElement(
            VariableType elementType)
        {
            return elementType switch
            {
                VariableType.Bool or
                VariableType.Byte
                    => 1,

                VariableType.Word
                    => 2,

                VariableType.Dword or
                VariableType.Int or
                VariableType.Float
                    => 4,

                _ => throw new NotSupportedException(
                    nameof(elementType))
            };
        }

        public override object Clone()
        {
            return this;
        }
    }
}
