/*
 * Bundles array-element writes for online debugging, split into fixed writes and single writes.
 * Each kind is a list of ranges with a parallel list of byte values, and the stack layout, next
 * instruction number and pin shape come with them. The constructor copies every sequence and then
 * checks that each range list matches its value list in length, so the i-th range pairs with the
 * i-th value.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using DomainTemplates;
using Jalmenex.Compiling.OnlineDebugging;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging
{
    public class DebuggingArrayElementsWriteData : ValueObject<DebuggingArrayElementsWriteData>
    {
        public ArrayRange[] RangesToFixWrite { get; }
        public ArrayRange[] RangesToSingleWrite { get;}
        public IReadOnlyList<byte[]> ValuesToFixWrite { get; }
        public IReadOnlyList<byte[]> ValuesToSingleWrite { get; }
        public long NextInstructionNumber { get; }
        public IOnlineDebugArrayPinShape ArrayPinShape { get; }
        public ArrayStackLayout Layout { get; }

        public DebuggingArrayElementsWriteData(
            IEnumerable<ArrayRange> rangesToFixWrite,
            IEnumerable<ArrayRange> rangesToSingleWrite,
            IEnumerable<byte[]> valuesToFixWrite,
            IEnumerable<byte[]> valuesToSingleWrite,
            ArrayStackLayout layout,
            long nextInstructionNumber,
            IOnlineDebugArrayPinShape arrayPinShape
        )
        {
            RangesToFixWrite = rangesToFixWrite.ToArray();
            RangesToSingleWrite = rangesToSingleWrite.ToArray();
            ValuesToFixWrite = valuesToFixWrite.ToList();
            ValuesToSingleWrite = valuesToSingleWrite.ToList();
            Layout = layout;
            NextInstructionNumber = nextInstructionNumber;
            ArrayPinShape = arrayPinShape;
            
            // A mismatch throws InvalidOperationException with no message, for example two fixed
            // ranges with one fixed value; the single-write pair is checked only after this one
            // passes.
            EnforceSequencesAreOfSameLength(RangesToFixWrite.Length, ValuesToFixWrite.Count);
            EnforceSequencesAreOfSameLength(RangesToSingleWrite.Length, ValuesToSingleWrite.Count);
        }

        private static void EnforceSequencesAreOfSameLength(int firstSequenceLength, int secondSequenceLength)
        {
            if (firstSequenceLength != secondSequenceLength)
            {
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Range arrays are yielded whole, while each byte array from both value lists is yielded
        /// separately, fixed values first.
        /// </summary>
        protected override IEnumerable<object> GetEqualityAttributes()
        {
            yield return RangesToFixWrite;
            yield return RangesToSingleWrite;
            foreach (var value in ValuesToFixWrite)
            {
                yield return value;
            }

            foreach (var value in ValuesToSingleWrite)
            {
                yield return value;
            }

            yield return Layout;
            yield return NextInstructionNumber;
            yield return ArrayPinShape;
        }
    }
}
