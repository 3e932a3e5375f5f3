/*
 * Represents a command that reads a run of array elements from the program stack and passes the
 * returned bytes to both the values updater and the array pin shape. Pack sends only a header with
 * operation id 0x00, and its offset and length are worked out from the pin shape and the stack
 * layout when packing. DataSize gives the number of bytes expected back for SetElementShapeValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.Compiling.OnlineDebugging;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging
{
    public class ProgramStackArrayReadingCommand : IUserProgramArrayStackCommand, IUserProgramReadStackCommand
    {
        private const byte ReadOperationId = 0x00;

        private readonly int _startElementIndex;
        private readonly int _elementsCount;

        private readonly ArrayStackLayout _layout;
        private readonly ArrayStackCommandHeaderPacker _headerPacker;
        private readonly ArrayCommandProtocolSettings _protocolSettings;

        private readonly IOnlineDebugArrayPinShape _arrayPinShape;
        private readonly IArrayElementsValuesUpdater _arrayElementsValuesUpdater;

        public ProgramStackArrayReadingCommand(
            int startElementIndex,
            int elementsCount,
            ArrayStackLayout layout,
            ArrayStackCommandHeaderPacker headerPacker,
            ArrayCommandProtocolSettings protocolSettings,
            long nextInstructionNumber,
            IOnlineDebugArrayPinShape pinShape,
            IArrayElementsValuesUpdater arrayElementsValuesUpdater
        )
        {
            // The start index may be zero but not negative, and at least one element must be read.
            EnforceStartElementIndex(startElementIndex);
            EnforceElementsCount(elementsCount);

            _startElementIndex = startElementIndex;
            _elementsCount = elementsCount;
            _layout = layout ?? throw new ArgumentNullException(nameof(layout));
            _headerPacker = headerPacker ?? throw new ArgumentNullException(nameof(headerPacker));
            _protocolSettings = protocolSettings ?? throw new ArgumentNullException(nameof(protocolSettings));

            NextInstructionNumber = nextInstructionNumber;
            _arrayPinShape = pinShape ?? throw new ArgumentNullException(nameof(pinShape));
            _arrayElementsValuesUpdater = arrayElementsValuesUpdater ?? throw new ArgumentNullException(nameof(arrayElementsValuesUpdater));
        }

        private static void EnforceStartElementIndex(int startElementIndex)
        {
            if (startElementIndex < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(startElementIndex));
            }
        }

        private static void EnforceElementsCount(int elementsCount)
        {
            if (elementsCount <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(elementsCount));
            }
        }

        #region IUserProgramArrayStackCommand

        public long NextInstructionNumber { get; }

        public IOnlineDebugPinShape PinShape => _arrayPinShape;

        public IEnumerable<byte> Pack()
        {
            // The offset is computed on each Pack call rather than in the constructor, so it
            // follows the pin shape's current stack offset and element mapping; with a stack
            // offset of 40 and a layout offset of 8 for the relative index, the header carries 48.
            var relativeIndex = _arrayPinShape.GetRelativeElementIndex(_startElementIndex);
            var bytesOffset = (ulong)(_arrayPinShape.StackByteOffsetFromTop + _layout.GetByteOffset(relativeIndex));
            // This is the same length as DataSize, so the requested size matches the reply size
            // that is expected.
            var payloadBytes = _layout.GetByteLengthForElements(_elementsCount);

            foreach (var headerByte in _headerPacker.Pack(bytesOffset, payloadBytes, ReadOperationId, _protocolSettings))
            {
                yield return headerByte;
            }
        }

        public void GoToAcceptedState()
        {
        }
        #endregion IUserProgramArrayStackCommand

        #region IUserProgramReadStackCommand

        public int DataSize => _layout.GetByteLengthForElements(_elementsCount);

        public void SetElementShapeValue(IEnumerable<byte> value)
        {
            // The bytes are materialized once, so the updater and the pin shape receive the same
            // array, each with the same start index and element count.
            var valueArray = value.ToArray();
            _arrayElementsValuesUpdater.SetElementsValues(valueArray, _startElementIndex, _elementsCount);
            _arrayPinShape.SetElementsValues(valueArray, _startElementIndex, _elementsCount);
        }        
        #endregion IUserProgramReadStackCommand
    }
}
