/*
 * Carries what a read of displayed array elements needs: the element indexes, the stack layout,
 * the next instruction number, the array pin shape and the updater that receives element values.
 * The constructor rejects null references and copies the indexes into an array, so later changes
 * to the source sequence do not reach the request. The instruction number is not checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.Compiling.OnlineDebugging;
using ProgramRelayFBD.DomainLayer.OnlineDebugging;

namespace ProgramRelayFBD.ApplicationLayer.OnlineDebugging
{
    public sealed class DisplayedArrayElementsReadRequest
    {
        public int[] ArrayElementsIndexes { get; }

        public ArrayStackLayout Layout { get; }
        
        public long NextInstructionNumber { get; }

        public IOnlineDebugArrayPinShape ArrayPinShape { get; }

        public IArrayElementsValuesUpdater ArrayElementsValuesUpdater { get; }

        public DisplayedArrayElementsReadRequest(IEnumerable<int> arrayElementsIndexes,
            ArrayStackLayout layout,
            long nextInstructionNumber,
            IOnlineDebugArrayPinShape arrayPinShape, 
            IArrayElementsValuesUpdater arrayElementsValuesUpdater)
        {
            if (arrayElementsIndexes == null)
                throw new ArgumentNullException(nameof(arrayElementsIndexes));
            
            Layout = layout ?? throw new ArgumentNullException(nameof(layout));
            
            ArrayPinShape = arrayPinShape ?? throw new ArgumentNullException(nameof(arrayPinShape));
            
            ArrayElementsValuesUpdater = arrayElementsValuesUpdater ?? throw new ArgumentNullException(nameof(arrayElementsValuesUpdater));
            
            ArrayElementsIndexes = arrayElementsIndexes.ToArray();

            NextInstructionNumber = nextInstructionNumber;
        }
    }
}
