/*
 * Turns an ST function block into a MacroBlocksDirector by mapping each input and output to a
 * description. An item with no array ranges becomes a scalar description. Otherwise it becomes an
 * array description, with its ranges copied into Jalmenex ArrayRange values, and UInt types are
 * passed on as Int. The Select calls are lazy, so descriptions are built only when
 * MacroBlocksDirector enumerates them. Any exception from a description therefore surfaces at that
 * point rather than inside Create.
 */
using System.Linq;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Factories.ElementBuilders;

namespace ProgramRelayFBD.DomainLayer.ElementBuilders
{
    internal sealed class StFunctionBlockElementDirectorFactory
    {
        public static ElementBaseDirector Create(FunctionBlock functionBlock)
        {
            return new MacroBlocksDirector(
                ElementBuilder.Instance,
                functionBlock.Inputs.Select(CreateInputDescription),
                functionBlock.Outputs.Select(CreateOutputDescription));
        }

        private static OutputDescription CreateOutputDescription(FunctionBlockOutput output)
        {
            // An empty range list selects the scalar constructor, because AsArray throws when it
            // is given zero ranges.
            if (!output.ArrayRanges.Any())
            {
                return new OutputDescription(output.Name, From(output.DataType));
            }

            return OutputDescription.AsArray(
                output.Name,
                From(output.DataType),
                output.ArrayRanges
                    .Select(item => new Jalmenex.ProgrammableRelay.ArrayRange(
                        item.StartIndex,
                        item.EndIndex)));
        }

        private static InputDescription CreateInputDescription(FunctionBlockInput input)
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
