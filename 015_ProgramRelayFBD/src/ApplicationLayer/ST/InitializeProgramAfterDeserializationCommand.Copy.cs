/*
 * Loads every stored user function and function block and sends them to the ST context processor
 * in one InitializeProgramCommand, along with the sources from the system function block loader
 * and the standard function loader. It then walks the returned units and writes each unit's
 * nested-call list back to its owning function or function block. The nested ids are first
 * filtered to those that still exist in either repository, and an owner is stored again only if
 * the change recorded a ProjectModifiedEvent. Finally, any documentation the ST context returned
 * is published as deferred metadata-initialized events, one for functions and one for function
 * blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.DomainEvents;
using CommandProcessor;
using DomainTemplates;
using STContext.Messages.Commands;
using STContext.Messages.CommandResults;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.DomainLayer.ST.MetaData;

namespace ProgramRelayFBD.ApplicationLayer.ST
{
    /// <summary>
    /// Синхронизирует ST-модель, полученную при десериализации проекта, с библиотекой ST.
    /// </summary>
    public sealed class InitializeProgramAfterDeserializationCommand : ProgramRelayFBD.ICommand
    {
        private readonly ICommandProcessor _stContextProcessor;
        private readonly IFunctionRepository _functionRepo;
        private readonly IFunctionBlockRepository _functionBlockRepo;
        private readonly ISystemFunctionBlockSourceLoader _systemFunctionBlockSourceLoader;
        private readonly ISystemFunctionSourceLoader _standardFunctionSourceLoader;

        public InitializeProgramAfterDeserializationCommand(ICommandProcessor stContextProcessor,
            IFunctionRepository functionRepo,
            IFunctionBlockRepository functionBlockRepo,
            ISystemFunctionBlockSourceLoader systemFunctionBlockSourceLoader,
            ISystemFunctionSourceLoader standardFunctionSourceLoader)
        {
            _stContextProcessor = stContextProcessor;
            _functionRepo = functionRepo;
            _functionBlockRepo = functionBlockRepo;
            _systemFunctionBlockSourceLoader = systemFunctionBlockSourceLoader;
            _standardFunctionSourceLoader = standardFunctionSourceLoader;
        }

        public void Execute()
        {
            // Keyed by UniqueId so each result unit's OwnerUnit can be matched back to its domain
            // object; ToDictionary throws if two items share an id.
            var functions = _functionRepo.LoadAll().ToDictionary(item => item.UniqueId);
            var functionBlocks = _functionBlockRepo.LoadAll().ToDictionary(item => item.UniqueId);

            // The handler result is checked for an execution exception before it is read as
            // InitializeProgramResult, so a failed ST initialization stops here and nothing is
            // stored.
            var result = _stContextProcessor.Handle(
                new InitializeProgramCommand(functions.Values.Select(StContextTranslator.ToUserSourceDocument),
                    functionBlocks.Values.Select(StContextTranslator.ToUserSourceDocument),
                    _systemFunctionBlockSourceLoader.LoadAll().Select(StContextTranslator.To),
                    _standardFunctionSourceLoader.LoadAll().Select(StContextTranslator.To)))
                .ThrowIfCommandExecutedWithException()
                .As<InitializeProgramResult>();

            foreach (var unit in result.Units)
            {
                // Functions are looked up before function blocks. An owner found in neither
                // dictionary aborts with InvalidOperationException, and owners already stored in
                // earlier iterations stay stored.
                if (functions.TryGetValue(unit.OwnerUnit, out var function))
                {
                    function.ChangeNestedInvokedFunctions(GetExistedProgramElements(unit.NestedInvokedUnits));
                    // Only owners whose nested-call change recorded a ProjectModifiedEvent are
                    // written back, so unchanged functions are not re-stored.
                    if (function.GetRecordedEvents().OfType<ProjectModifiedEvent>().Any())
                    {
                        _functionRepo.Store(function);
                    }
                }
                else if (functionBlocks.TryGetValue(unit.OwnerUnit, out var functionBlock))
                {
                    // Same handling as for functions, but through the function block's own change
                    // method and repository.
                    functionBlock.ChangeNestedInvokedElements(GetExistedProgramElements(unit.NestedInvokedUnits));
                    if (functionBlock.GetRecordedEvents().OfType<ProjectModifiedEvent>().Any())
                    {
                        _functionBlockRepo.Store(functionBlock);
                    }
                }
                else
                {
                    throw new InvalidOperationException();
                }
            }

            // Skipped when empty, so no metadata event is raised without documentation.
            if (result.FunctionDocumentations.Any())
            {
                // Variable descriptions are paired with names by position: name i takes
                // VariableDescriptions[i], so a description list shorter than the name list throws
                // when indexed. The event object is built by the lambda rather than up front, and
                // only functions carry OutputDescription.
                DomainTemplates.DomainEvents.RaiseWithDeferredCreation(() => new FunctionMetaDataInitialized(
                    result.FunctionDocumentations.Select(d => new FunctionMetaData(d.FunctionUniqueId,
                        new MetaData(d.Description, d.Author, d.GroupName,
                            d.VariableNames.Select((item, i) =>
                                new VariableMetaData(item, d.VariableDescriptions[i], null))), d.OutputDescription))));
            }

            if (result.FunctionBlockDocumentations.Any())
            {
                DomainTemplates.DomainEvents.RaiseWithDeferredCreation(() => new FunctionBlockMetaDataInitialized(
                    result.FunctionBlockDocumentations.Select(d => new FunctionBlockMetaData(d.FunctionBlockUniqueId,
                        new MetaData(d.Description, d.Author, d.GroupName,
                            d.VariableNames.Select((item, i) =>
                                new VariableMetaData(item, d.VariableDescriptions[i], null)))))));
            }
        }

        /// <summary>
        /// Keeps ids present in either repository and preserves their order. For example, nested
        /// [A, B] with only A stored yields [A]. Each id costs up to two Contains calls.
        /// </summary>
        private IReadOnlyCollection<Guid> GetExistedProgramElements(IReadOnlyCollection<Guid> nestedUnitIds)
        {
            return nestedUnitIds.Where(id => _functionRepo.Contains(id) || _functionBlockRepo.Contains(id)).ToArray();
        }
    }
}
