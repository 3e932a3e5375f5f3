/*
 * Builds a MacroBlocksDirector for an ST function the same way as for function blocks, but with
 * exactly one output, always exposed under the fixed name Q. Inputs are mapped lazily through
 * Select. The single output description is created immediately, as an argument to
 * Enumerable.Repeat. So a problem in the output description surfaces inside Create, while input
 * descriptions are created only when the director enumerates them.
 */
using System.Linq;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Factories.ElementBuilders;

namespace ProgramRelayFBD.DomainLayer.ElementBuilders
{
    internal sealed class StFunctionElementDirectorFactory
    {
        /// <summary>
        /// This is the name given to the sole output; the name of the FunctionOutput passed in is
        /// not used.
        /// </summary>
        private const string OutputName="Q";
        public static ElementBaseDirector Create(Function function)
        {
            return new MacroBlocksDirector(
                ElementBuilder.Instance,
                function.GetInputs().Select(CreateInputDescription),
                Enumerable.Repeat(CreateOutputDescription(function.Output), count: 1));
        }

        private static OutputDescription CreateOutputDescription(FunctionOutput output)
        {
            if (!output.ArrayRanges.Any())
            {
                return new OutputDescription(OutputName, From(output.DataType));
            }

            // Each array range is converted from the ST model into a Jalmenex ArrayRange with the
            // same start and end indices.
            return OutputDescription.AsArray(
                OutputName,
                From(output.DataType),
                output.ArrayRanges
                    .Select(item => new Jalmenex.ProgrammableRelay.ArrayRange(
                        item.StartIndex,
                        item.EndIndex)));
        }

        private static InputDescription CreateInputDescription(Input input)
        {
            if (!input.ArrayRanges.Any())
            {
                return new InputDescription(input.Name, From(input.DataType));
            }

            return InputDescription.AsArray(
                input.Name,
                From(input.DataType),
                input.ArrayRanges
                .Select(item => new Jalmenex.ProgrammableRelay.ArrayRange(
                        item.StartIndex,
                        item.EndIndex)));
        }

        /// <summary>
        /// Преобразует UInt в целое схемы (Int), потому что в Fb их обрабатывает одинаково
        /// </summary>
        /// <param name="dataType"></param>
        /// <returns></returns>
        private static VariableType From(VariableType dataType) => dataType == VariableType.UInt ? VariableType.Int : dataType;
    }
}
