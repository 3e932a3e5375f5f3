/*
 * Reconciles the stored user functions and function blocks with the ST context after a program is
 * deserialized. Execute sends every stored unit, together with the system function block and
 * standard function sources, in one InitializeProgramCommand. It then writes the returned
 * nested-call lists back onto the matching units and stores only those that record a
 * ProjectModifiedEvent. Documentation returned by the same command is published afterwards as
 * deferred metadata-initialized domain events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.DomainEvents;
using ProgramRelayFBD.DomainLayer.ST;
using STContext.Messages;
using STContext.Messages.CommandResults;
using STContext.Messages.Commands;
using UserSourceDocument = STContext.Messages.UserSourceDocument;

namespace ProgramRelayFBD.ApplicationLayer.ST
{
    public sealed class InitializeProgramAfterDeserializationCommand: ICommand
    {
        private readonly CommandProcessor.ICommandProcessor _stContextProcessor;
        private readonly IFunctionRepository _functionRepo;
        private readonly IFunctionBlockRepository _functionBlockRepo;
        private readonly ISystemFunctionBlockSourceLoader _systemFunctionBlockSourceLoader;
        private readonly ISystemFunctionSourceLoader _standardFunctionSourceLoader;

        public InitializeProgramAfterDeserializationCommand(CommandProcessor.ICommandProcessor stContextProcessor,
            IFunctionRepository functionRepo, IFunctionBlockRepository functionBlockRepo,
            ISystemFunctionBlockSourceLoader systemFunctionBlockSourceLoader, ISystemFunctionSourceLoader standardFunctionSourceLoader)
        {
            _stContextProcessor = stContextProcessor;
            _functionRepo = functionRepo;
            _functionBlockRepo = functionBlockRepo;
            _systemFunctionBlockSourceLoader = systemFunctionBlockSourceLoader;
            _standardFunctionSourceLoader = standardFunctionSourceLoader;
        }
        
        public void Execute()
        {
            // Keyed by UniqueId so that each result unit can be matched back to its owner;
            // ToDictionary throws if two stored units share an id.
            var functions = _functionRepo.LoadAll().ToDictionary(item => item.UniqueId);
            var functionBlocks = _functionBlockRepo.LoadAll().ToDictionary(item => item.UniqueId);

            // An exception raised inside the ST context is rethrown here, so nothing is stored or
            // published when initialization fails.
            var result = _stContextProcessor
                .Handle(new InitializeProgramCommand(functions.Values.Select(StContextTranslator.ToUserSourceDocument),
                    functionBlocks.Values.Select(StContextTranslator.ToUserSourceDocument), 
                    _systemFunctionBlockSourceLoader.LoadAll().Select(StContextTranslator.To),
                    _standardFunctionSourceLoader.LoadAll().Select(StContextTranslator.To))
                ).ThrowIfCommandExecutedWithException()
                .As<InitializeProgramResult>();
            
            // Functions are looked up first, so an owner id present in both dictionaries is
            // handled as a function.
            foreach (var function in result.Units)
            {
                if (functions.TryGetValue(function.OwnerUnit, out var userFunction))
                {
                    // Only ids still present in a repository are passed on, which drops calls to
                    // units that no longer exist.
                    userFunction.ChangeNestedInvokedFunctions(GetExistUnitIds(function.NestedInvokedUnits));
                    // A unit is written back only when its recorded events include a
                    // ProjectModifiedEvent; otherwise it is left as loaded.
                    if (userFunction.GetRecordedEvents().OfType<ProjectModifiedEvent>().Any())
                    {
                        _functionRepo.Store(userFunction);
                    }
                }
                else
                {
                    // An owner id found in neither dictionary aborts the loop, and units stored by
                    // earlier iterations stay stored.
                    if (!functionBlocks.TryGetValue(function.OwnerUnit, out var userFunctionBlock))
                    {
                        throw new InvalidOperationException();
                    }
                    userFunctionBlock.ChangeNestedInvokedElements(GetExistUnitIds(function.NestedInvokedUnits));
                    if (userFunctionBlock.GetRecordedEvents().OfType<ProjectModifiedEvent>().Any())
                    {
                        _functionBlockRepo.Store(userFunctionBlock);
                    }
                }
            }
            
            if (result.FunctionDocumentations.Any())
            {
                // The event is built only when the deferred factory runs. Descriptions are read by
                // each variable name's index, so VariableDescriptions needs at least as many
                // entries as VariableNames.
                DomainTemplates.DomainEvents.RaiseWithDeferredCreation(() =>
                    new DomainLayer.ST.MetaData.FunctionMetaDataInitialized(
                        result.FunctionDocumentations.Select(d => new DomainLayer.ST.MetaData.FunctionMetaData(
                            d.FunctionUniqueId, 
                            new DomainLayer.ST.MetaData.MetaData(
                                d.Description,
                                d.Author,
                                d.GroupName,
                                d.VariableNames.Select(
                                    (item, i) => new DomainLayer.ST.VariableMetaData(item, d.VariableDescriptions[i], null))
                            ),
                            d.OutputDescription)
                        )
                    )
                );
            }
            
            // Uses the same mapping as for functions, keyed by the function block id, and is
            // raised only when at least one entry exists.
            if (result.FunctionBlockDocumentations.Any())
            {
                DomainTemplates.DomainEvents.RaiseWithDeferredCreation(() =>
                    new DomainLayer.ST.MetaData.FunctionBlockMetaDataInitialized(
                        result.FunctionBlockDocumentations.Select(d => new DomainLayer.ST.MetaData.FunctionBlockMetaData(
                            d.FunctionBlockUniqueId, 
                            new DomainLayer.ST.MetaData.MetaData(
                                d.Description,
                                d.Author,
                                d.GroupName,
                                d.VariableNames.Select((item, i) => new DomainLayer.ST.VariableMetaData(item, d.VariableDescriptions[i], null)))
                        )
                    ))
                );
            }
        }

        /// <summary>
        /// Keeps the input order and does not remove duplicates: [A, B, A] with only A stored gives
        /// [A, A].
        /// </summary>
        private IReadOnlyCollection<Guid> GetExistUnitIds(IReadOnlyCollection<Guid> nestedUnitIds)
        {
            return nestedUnitIds.Where(id => _functionRepo.Contains(id) || _functionBlockRepo.Contains(id)).ToArray();
        }
    }
}
