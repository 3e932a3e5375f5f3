/*
 * Bundles what an array-element read needs during online debugging: the element ranges, the
 * array's stack layout, the next instruction number, the target pin shape and the updater that
 * receives the values. As a value object, two instances compare by these five attributes.
 */
using System.Collections.Generic;
using System.Linq;
using Jalmenex.Compiling.OnlineDebugging;
using Jalmenex.ProgrammableRelay;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging
{
    public class DebuggingArrayElementsReadData : ValueObject<DebuggingArrayElementsReadData>
    {
        public ArrayRange[] RangesToRead { get; }
        public ArrayStackLayout Layout { get; }
        public long NextInstructionNumber { get; }
        public IOnlineDebugArrayPinShape ArrayPinShape { get; }
        public IArrayElementsValuesUpdater ArrayElementsValuesUpdater { get; }

        public DebuggingArrayElementsReadData(
            IEnumerable<ArrayRange> rangesToRead,
            ArrayStackLayout layout, long nextInstructionNumber,
            IOnlineDebugArrayPinShape arrayPinShape,
            IArrayElementsValuesUpdater arrayElementsValuesUpdater
        )
        {
            // Copying into an array fixes the ranges at construction, so later changes to a lazy
            // or mutable source sequence do not alter this object.
            RangesToRead = rangesToRead.ToArray();
            Layout = layout;
            NextInstructionNumber = nextInstructionNumber;
            ArrayPinShape = arrayPinShape;
            ArrayElementsValuesUpdater = arrayElementsValuesUpdater;
        }
        
        protected override IEnumerable<object> GetEqualityAttributes()
        { 
            // The ranges array is yielded as one attribute, not element by element.
            yield return RangesToRead;
            yield return Layout;
            yield return NextInstructionNumber;
            yield return ArrayPinShape;
            yield return ArrayElementsValuesUpdater;
        }
    }
}
