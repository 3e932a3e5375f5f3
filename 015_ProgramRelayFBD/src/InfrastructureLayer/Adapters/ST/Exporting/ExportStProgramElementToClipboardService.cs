/*
 * Builds clipboard payloads for exporting ST functions and function blocks. Each requested group
 * of component ids is first checked through the ST context command processor. A group in which any
 * component reports compilation errors is skipped, and every other group is serialized into one
 * byte array. All function groups are started and awaited before the function block groups begin,
 * and skipped groups are filtered out of the response. In a function block group, ids the block
 * serializer leaves unhandled are passed to the function serializer, which writes into the same
 * StProgramElementSerializer.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CommandProcessor;
using ProgramRelayFBD.ApplicationLayer.Importing;
using ProgramRelayFBD.ApplicationLayer.ST.Exporting;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.ST;
using STContext.Messages.Commands;
using STContext.Messages.CommandResults;


namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ST.Exporting
{
    internal sealed class ExportStProgramElementToClipboardService : IExportStProgramElementToClipboardService
    {
        private readonly ICommandProcessor _stContextProcessor;
        private readonly IFunctionSerializer _functionSerializer;
        private readonly IFunctionBlockSerializer _functionBlockSerializer;

        public ExportStProgramElementToClipboardService(
            ICommandProcessor stContextProcessor,
            IFunctionSerializer functionSerializer,
            IFunctionBlockSerializer functionBlockSerializer)
        {
            _stContextProcessor = stContextProcessor;
            _functionSerializer = functionSerializer;
            _functionBlockSerializer = functionBlockSerializer;
        }

        public async Task<ExportToClipboardResponse> Export(ExportToClipboardRequest request)
        {
            // Each element of FunctionUIds is itself a collection of ids and becomes one payload.
            // For example, with two groups where one reports errors, the response carries a single
            // function entry.
            var functionsDataTask = request.FunctionUIds.Select(CreateImportingFunctionData);
            var functionsData = await Task.WhenAll(functionsDataTask);

            var functionBlocksDataTAsk = request.FunctionBlockUIds.Select(CreateImportingFunctionBlockData);
            var functionBlocksData = await Task.WhenAll(functionBlocksDataTAsk);

            // Null marks a group that was skipped for compilation errors, so these filters keep
            // only the serialized payloads.
            return new ExportToClipboardResponse(
                functionsData.Where(item => item != null),
                functionBlocksData.Where(item => item != null));
        }

        private async Task<ImportingStComponentData> CreateImportingFunctionData(
            System.Collections.Generic.IReadOnlyCollection<Guid> uniqueIds)
        {
            if (IsExportedComponentWithErrors(uniqueIds))
            {
                return null;
            }

            var serializer = new StProgramElementSerializer();
            using (var functionStream = new MemoryStream())
            {
                // The function serializer writes into the fresh serializer and reports the ids it
                // could not handle. Any leftover id ends the export with an exception instead of
                // producing a partial payload.
                var result = _functionSerializer.SerializeOnly(uniqueIds, serializer);
                if (result.UnhandledIdentifiers.Any())
                {
                    throw new InvalidOperationException();
                }

                // The stream receives the accumulated content only after every id was accepted,
                // and its bytes are copied into the payload.
                await serializer.SerializeToStream(functionStream);
                return new ImportingStComponentData(functionStream.ToArray());
            }
        }

        private async Task<ImportingStComponentData> CreateImportingFunctionBlockData(
            System.Collections.Generic.IReadOnlyCollection<Guid> uniqueIds)
        {
            if (IsExportedComponentWithErrors(uniqueIds))
            {
                return null;
            }

            var serializer = new StProgramElementSerializer();
            using (var fbStream = new MemoryStream())
            {
                var result = _functionBlockSerializer.SerializeOnly(uniqueIds, serializer);
                // Ids the function block serializer did not handle get a second pass through the
                // function serializer, so one group may mix blocks and functions. An id that
                // neither serializer accepts throws.
                if (result.UnhandledIdentifiers.Any())
                {
                    result = _functionSerializer.SerializeOnly(
                        result.UnhandledIdentifiers,
                        serializer);

                    if (result.UnhandledIdentifiers.Any())
                    {
                        throw new InvalidOperationException();
                    }
                }

                await serializer.SerializeToStream(fbStream);
                return new ImportingStComponentData(fbStream.ToArray());
            }
        }

        private bool IsExportedComponentWithErrors(System.Collections.Generic.IEnumerable<Guid> componentIds)
        {
            // Any stops at the first component that reports errors, so later ids in the group are
            // not verified. An empty group yields false and goes on to serialization.
            return componentIds
                .Select(componentId =>
                {
                    return _stContextProcessor
                        .Handle(new VerifyCompilationUnitBeforeExportingCommand(componentId))
                        .ThrowIfCommandExecutedWithException()
                        .As<VerifyCompilationUnitBeforeExportingResult>()
                        .CompilationUnitsWithErrors;
                })
                .Any(result => result.Any());
        }
    }
}
