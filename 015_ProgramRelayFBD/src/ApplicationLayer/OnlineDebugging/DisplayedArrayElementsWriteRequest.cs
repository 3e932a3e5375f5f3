/*
 * Carries a write of displayed array elements, split into fixed writes and single writes. Each
 * kind has an index list with matching per-element byte values, alongside the layout, next
 * instruction number and array pin shape. The constructor rejects null references and copies every
 * sequence, so later changes to the sources do not reach the request. It then checks that each
 * index list and its value list have the same count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.Compiling.OnlineDebugging;
using ProgramRelayFBD.DomainLayer.OnlineDebugging;

namespace ProgramRelayFBD.ApplicationLayer.OnlineDebugging
{
    public class DisplayedArrayElementsWriteRequest
    {
        public int[] ArrayElementsIndexesToFixWrite { get; }
        
        public int[] ArrayElementsIndexesToSingleWrite { get; }

        public IReadOnlyList<byte[]> ValuesToFixWrite { get; }
        
        public IReadOnlyList<byte[]> ValuesToSingleWrite { get; }
        
        public long NextInstructionNumber { get; }

        public IOnlineDebugArrayPinShape ArrayPinShape { get; }
        
        public ArrayStackLayout Layout { get; }

        public DisplayedArrayElementsWriteRequest(
            IEnumerable<int> arrayElementsIndexesToFixWrite,
            IEnumerable<int> arrayElementsIndexesToSingleWrite,
            IEnumerable<byte[]> valuesToFixWrite,
            IEnumerable<byte[]> valuesToSingleWrite,
            ArrayStackLayout layout,
            long nextInstructionNumber,
            IOnlineDebugArrayPinShape arrayPinShape)
        {
            if (arrayElementsIndexesToFixWrite == null)
                throw new ArgumentNullException(nameof(arrayElementsIndexesToFixWrite));
            
            if (arrayElementsIndexesToSingleWrite == null)
                throw new ArgumentNullException(nameof(arrayElementsIndexesToSingleWrite));
            
            if (valuesToFixWrite == null)
                throw new ArgumentNullException(nameof(valuesToFixWrite));
            
            if (valuesToSingleWrite == null)
                throw new ArgumentNullException(nameof(valuesToSingleWrite));
            
            Layout = layout ?? throw new ArgumentNullException(nameof(layout));
            
            ArrayPinShape = arrayPinShape ?? throw new ArgumentNullException(nameof(arrayPinShape));

            ArrayElementsIndexesToFixWrite = arrayElementsIndexesToFixWrite.ToArray();
            
            ArrayElementsIndexesToSingleWrite = arrayElementsIndexesToSingleWrite.ToArray();
            
            // Only the list is new; the byte arrays inside it are still the caller's own.
            ValuesToFixWrite = valuesToFixWrite.ToList();
            
            ValuesToSingleWrite = valuesToSingleWrite.ToList();
            
            NextInstructionNumber = nextInstructionNumber;

            // Counts are compared only after copying, because the inputs are arbitrary sequences.
            // A mismatch, such as two fix indexes with one value, throws ArgumentException. Both
            // lists may be empty.
            if (ArrayElementsIndexesToFixWrite.Length != ValuesToFixWrite.Count)
                throw new ArgumentException("Fix write indexes and values must have the same length.");

            if (ArrayElementsIndexesToSingleWrite.Length != ValuesToSingleWrite.Count)
                throw new ArgumentException("Single write indexes and values must have the same length.");
        }
    }
}
