/*
 * Builds the export description of a function's inputs and output from the stored function and its
 * meta data. Both methods are iterators, so the loading and every check run only when the result
 * is enumerated. Any failure then surfaces as an InvalidOperationException at that point, not at
 * the call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.ApplicationLayer.ST.BoundaryObjects;
using ProgramRelayFBD.DomainLayer.ST;

namespace ProgramRelayFBD.ApplicationLayer.ST.Exporting;

internal sealed class GenerateStFunctionInOutsMetaDataService : IGenerateInOutsMetaDataService
{
    private readonly IFunctionRepository _functionRepository;

    private readonly IFunctionMetaDataRepository _functionMetaDataRepository;

    public GenerateStFunctionInOutsMetaDataService(IFunctionRepository functionRepository,
        IFunctionMetaDataRepository functionMetaDataRepository)
    {
        _functionRepository = functionRepository ?? throw new ArgumentNullException(nameof(functionRepository));
        _functionMetaDataRepository = functionMetaDataRepository ??
                                      throw new ArgumentNullException(nameof(functionMetaDataRepository));
    }

    public IEnumerable<CodeElementInputOutputMetaData> CreateInputsMetaDataBy(Guid codeElementId)
    {
        var function = _functionRepository.LoadByUniqueId(codeElementId)
                       ?? throw new InvalidOperationException();
        var functionMetaData = _functionMetaDataRepository.LoadByFunctionUId(codeElementId)
                               ?? throw new InvalidOperationException();

        foreach (var input in function.GetInputs())
        {
            // Each input's display name comes from the meta data variable with the same name.
            // SingleOrDefault throws if two variables share that name, and gives null if none
            // matches.
            var displayName = functionMetaData.MetaData.Variables.SingleOrDefault(variable =>
                variable.VariableName.Equals(input.Name))?.DisplayName;
            if (displayName == null)
            {
                // An input with no display name in the meta data stops the export instead of
                // producing an unnamed entry.
                throw new InvalidOperationException();
            }

            yield return new CodeElementInputOutputMetaData(input.Name, displayName, (int) input.DataType,
                input.ArrayRanges);
        }
    }

    public IEnumerable<CodeElementInputOutputMetaData> CreateOutputsMetaDataBy(Guid codeElementId)
    {
        var function = _functionRepository.LoadByUniqueId(codeElementId)
                       ?? throw new InvalidOperationException();

        // A function has one output, so exactly one entry is yielded. It carries the function's
        // own name and the fixed display name Q.
        yield return new CodeElementInputOutputMetaData(function.Name, "Q", (int) function.Output.DataType,
            function.Output.ArrayRanges);
    }
}
