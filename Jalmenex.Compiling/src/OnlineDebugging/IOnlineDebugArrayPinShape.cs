using System;

namespace Jalmenex.Compiling.OnlineDebugging
{
    /// <summary>
    /// The shape of a pin that holds an array: where the array lies on the stack and the values of
    /// its elements that are read.
    /// </summary>
    public interface IOnlineDebugArrayPinShape : IOnlineDebugPinShape
    {
        int StackByteOffsetFromTop { get; }

        Guid ShapeId { get; }

        long NextInstructionNumber { get; }

        /// <summary>
        /// Index of the element from the start of the array.
        /// </summary>
        int GetRelativeElementIndex(int logicalIndex);

        void SetElementsValues(byte[] arrayElementsValues, int startElementIndex, int elementsCount);
    }
}
