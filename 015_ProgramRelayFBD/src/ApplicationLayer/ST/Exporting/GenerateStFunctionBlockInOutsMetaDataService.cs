/*
 * Builds per-variable metadata for a function block's inputs and outputs. Each declared input or
 * output is paired with the display name stored for a variable of the same name in the block's
 * metadata, with its data type as an integer and with its array ranges. Both methods are
 * iterators, so the block and its metadata are loaded, and any failure is thrown, only when the
 * caller starts enumerating, and again on each new enumeration.
 */
namespace ProgramRelayFBD.ApplicationLayer.ST.Exporting
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using DomainLayer.ST;
    using BoundaryObjects;

    /// <summary>
    /// Генератор мета-данных для входов/выходов ФБ
    /// </summary>
    public class GenerateStFunctionBlockInOutsMetaDataService : IGenerateInOutsMetaDataService
    {
        private readonly IFunctionBlockRepository _functionBlockRepository;
        private readonly IFunctionBlockMetaDataRepository _functionBlockMetaDataRepository;

        public GenerateStFunctionBlockInOutsMetaDataService(IFunctionBlockRepository functionBlockRepository, IFunctionBlockMetaDataRepository functionBlockMetaDataRepository)
        {
            _functionBlockRepository = functionBlockRepository ?? throw new ArgumentNullException(nameof(functionBlockRepository));
            _functionBlockMetaDataRepository = functionBlockMetaDataRepository ?? throw new ArgumentNullException(nameof(functionBlockMetaDataRepository));
        }

        /// <inheritdoc />
        public IEnumerable<CodeElementInputOutputMetaData> CreateInputsMetaDataBy(Guid codeElementId)
        {
            // These throw on the first enumeration, not at the call, when either the block or its
            // metadata is missing.
            var functionBlock = _functionBlockRepository.LoadByUniqueId(codeElementId) ?? throw new InvalidOperationException();
            var functionBlockMetaData = _functionBlockMetaDataRepository.LoadByFunctionBlockUId(codeElementId) ?? throw new InvalidOperationException();

            foreach (var input in functionBlock.Inputs)
            {
                // SingleOrDefault throws when two variables share the name, and no match gives
                // null, which the ?? turns into InvalidOperationException; so each input needs
                // exactly one metadata entry.
                var displayName =
                    functionBlockMetaData.MetaData.Variables.SingleOrDefault(variable =>
                        variable.VariableName.Equals(input.Name))?.DisplayName ??
                    throw new InvalidOperationException();

                // Entries follow the order in which the block declares its inputs, and the data
                // type is passed as its integer value.
                yield return new CodeElementInputOutputMetaData(input.Name, displayName, (int) input.DataType,
                    input.ArrayRanges);
            }
        }

        /// <inheritdoc />
        public IEnumerable<CodeElementInputOutputMetaData> CreateOutputsMetaDataBy(Guid codeElementId)
        {
            var functionBlock = _functionBlockRepository.LoadByUniqueId(codeElementId) ?? throw new InvalidOperationException();
            var functionBlockMetaData = _functionBlockMetaDataRepository.LoadByFunctionBlockUId(codeElementId) ?? throw new InvalidOperationException();

            foreach (var output in functionBlock.Outputs)
            {
                // Outputs follow the same exactly-one-match rule as inputs.
                var displayName =
                    functionBlockMetaData.MetaData.Variables.SingleOrDefault(variable =>
                        variable.VariableName.Equals(output.Name))?.DisplayName ??
                    throw new InvalidOperationException();

                yield return new CodeElementInputOutputMetaData(output.Name, displayName, (int) output.DataType,
                    output.ArrayRanges);
            }
        }
    }
}
