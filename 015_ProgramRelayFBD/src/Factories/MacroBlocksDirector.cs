/*
 * Rebuilds a director for user-defined macro blocks from a stored snapshot. The snapshot's
 * parallel name, type and array-range lists are paired by index into input and output pin
 * descriptions, which go to the base director along with the shared ElementBuilder.Instance. Its
 * separator is drawn as a double line.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Nevron.Diagram;



using ProgramRelayFBD.DomainLayer.ElementBuilders;
using ProgramRelayFBD.Factories.ElementBuilders;

namespace ProgramRelayFBD.Factories
{
    [Serializable]
    sealed class MacroBlocksDirector : FunctionalBlocksBaseDirector
    {
        public MacroBlocksDirector(ElementBuilder elementBuilder, 
            IEnumerable<InputDescription> titleInputs, 
            IEnumerable<OutputDescription> titleOutputs) 
            : base(elementBuilder, titleInputs, titleOutputs)
        {
        }

        /// <summary>
        /// Both pin sequences are lazy iterators, so a count mismatch in the snapshot surfaces as
        /// InvalidOperationException only when they are first enumerated, not here.
        /// </summary>
        internal static MacroBlocksDirector FromSnapshot(FunctionalBlocksDirectorSnapshot snapshot)
        {
            IEnumerable<InputDescription> titleInputs = GetTitleInputs(snapshot.InputNames, snapshot.InputDataTypes, snapshot.InputArrayRanges);
            IEnumerable<OutputDescription> titleOutputs = GetTitleOutputs(snapshot.OutputNames, snapshot.OutputDataTypes, snapshot.OutputArrayRanges);

            return new(ElementBuilder.Instance, titleInputs, titleOutputs);
        }



        protected override IEnumerable<NPrimitiveModel> BuildVerticalSeparator(float startX, float startY, float endX, float endY)
        {
            float startXX;

            startXX = startX - 0.4f;
            yield return _elementBuilder.BuildLinePrimitive(startXX, startY, startXX, endY);

            startXX = startX + 0.4f;
            yield return _elementBuilder.BuildLinePrimitive(startXX, startY, startXX, endY);
        }


        /// <summary>
        /// Pairs names and types by index and requires equal counts. arrayRanges may be empty, in
        /// which case every pin is scalar. Otherwise it needs an entry for each name, and an empty
        /// entry also yields a scalar pin.
        /// </summary>
        internal static IEnumerable<InputDescription> GetTitleInputs(
           IEnumerable<string> names, IEnumerable<Jalmenex.ProgrammableRelay.VariableType> dataTypes,
           IReadOnlyList<Jalmenex.ProgrammableRelay.ArrayRange>[] arrayRanges)
        {
            var namesList = names.ToList();
            var dataTypesList = dataTypes.ToList();
            var arrayRangesList = arrayRanges.ToList();

            if (namesList.Count != dataTypesList.Count)
                throw new InvalidOperationException();

            for (int i = 0; i < namesList.Count; i++)
            {
                // Example: names [A, B] with ranges [[r], []] give A as an array input over r and
                // B as a plain input.
                if (arrayRangesList.Any() && arrayRangesList[i].Any())
                {
                    yield return InputDescription.AsArray(namesList[i], dataTypesList[i], arrayRangesList[i]);
                }
                else
                {
                    yield return new InputDescription(namesList[i], dataTypesList[i]);
                }

            }
        }

        /// <summary>
        /// Follows the same pairing rules as GetTitleInputs but produces output descriptions
        /// instead.
        /// </summary>
        internal static IEnumerable<OutputDescription> GetTitleOutputs(
            IEnumerable<string> names,
            IEnumerable<Jalmenex.ProgrammableRelay.VariableType> dataTypes,
            IReadOnlyList<Jalmenex.ProgrammableRelay.ArrayRange>[] arrayRanges)
        {
            var namesList = names.ToList();
            var dataTypesList = dataTypes.ToList();
            var arrayRangesList = arrayRanges.ToList();

            if (namesList.Count != dataTypesList.Count)
                throw new InvalidOperationException();

            for (int i = 0; i < namesList.Count; i++)
            {
                if (arrayRangesList.Any() && arrayRangesList[i].Any())
                {
                    yield return OutputDescription.AsArray(namesList[i], dataTypesList[i], arrayRangesList[i]);
                }
                else
                {
                    yield return new OutputDescription(namesList[i], dataTypesList[i]);
                }
            }
        }
    }
}
