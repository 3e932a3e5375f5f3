/*
 * Applies edits made in the ST editors to stored functions and function blocks, then refreshes the
 * library and main views. ChangeFunctionBlock and ChangeFunction follow one sequence: load the
 * element and open a DomainEvents handler scope that sets a local flag on the element's changed
 * event. They then replace nested invocations with ids that still exist, apply the new
 * declaration, and store the element if it recorded a ProjectModifiedEvent. Finally they store
 * metadata if it differs and refresh the views if the flag is set. ChangeSourceCode stores new
 * source, and while its handler scope is open, a ProjectModifiedEvent relabels every caller found
 * by a breadth-first walk over the repositories' usage lookups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DomainTemplates;
using Jalmenex.ExternalInterfaces.DomainEvents;
using ProgramRelayFBD.ApplicationLayer.ST.BoundaryObjects;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.DomainLayer.ST.Events;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.ST
{
    public sealed class ChangeCalledProgramElementService
    {
        private readonly IFunctionBlockMetaDataRepository _functionBlockMetaDataRepo;
        private readonly IFunctionBlockRepository _functionBlockRepository;
        private readonly IFunctionMetaDataRepository _functionMetaDataRepo;
        private readonly IFunctionRepository _functionRepository;
        private readonly ILibraryPresenter _libraryPresenter;
        private readonly IMainPresenter _mainPresenter;

        /// <summary>
        /// The function block and function repositories and both presenters are checked for null;
        /// the two metadata repositories are stored as passed.
        /// </summary>
        internal ChangeCalledProgramElementService(
            IFunctionBlockRepository functionBlockRepository,
            IFunctionRepository functionRepository,
            ILibraryPresenter libraryPresenter,
            IMainPresenter mainPresenter,
            IFunctionMetaDataRepository functionMetaDataRepo,
            IFunctionBlockMetaDataRepository functionBlockMetaDataRepo)
        {
            _functionBlockRepository =
                functionBlockRepository ?? throw new ArgumentNullException(nameof(functionBlockRepository));
            _functionRepository = functionRepository ?? throw new ArgumentNullException(nameof(functionRepository));
            _libraryPresenter = libraryPresenter ?? throw new ArgumentNullException(nameof(libraryPresenter));
            _mainPresenter = mainPresenter ?? throw new ArgumentNullException(nameof(mainPresenter));
            _functionMetaDataRepo = functionMetaDataRepo;
            _functionBlockMetaDataRepo = functionBlockMetaDataRepo;
        }

        /// <summary>
        /// Throws InvalidOperationException when no function block has the requested id. The
        /// handler registered below lives only inside the using block, so the flag reflects events
        /// raised during this call alone.
        /// </summary>
        public void ChangeFunctionBlock(ChangeFunctionBlockRequest data)
        {
            FunctionBlock functionBlock =
                _functionBlockRepository.LoadByUniqueId(data.FunctionBlockId) ?? throw new InvalidOperationException();
            var functionBLockChanged = false;

            using (DomainEvents.RegisterHandler<FunctionBlockChangedEvent>(
                       _ => { functionBLockChanged = true; }))
            {
                // Keeps only invoked ids that name a stored function or function block; for
                // example [A, B] with only A stored gives [A]. A null list gives null ids, and an
                // empty result leaves the block's nested invocations as they were rather than
                // clearing them.
                Guid[]? ids = data.NewElementInvocations?.Where(item => _functionRepository.Contains(item) ||
                                                                        _functionBlockRepository.Contains(item))
                    .ToArray();

                if (ids != null && ids.Any())
                {
                    functionBlock.ChangeNestedInvokedElements(ids);
                }


                // The password is taken from the loaded block, so this change keeps whatever
                // password it already had.
                functionBlock.Apply(new FunctionBlockChangedEvent(
                    data.FunctionBlockId,
                    data.Name,
                    data.Inputs,
                    data.Outputs,
                    data.Variables,
                    functionBlock.Password));

                // The repository is written only when the block's recorded events include a
                // ProjectModifiedEvent; otherwise nothing is stored for the block itself.
                if (functionBlock.GetRecordedEvents().OfType<ProjectModifiedEvent>().Any())
                    _functionBlockRepository.Store(functionBlock);


                // The static Equals accepts a null on either side. When stored metadata differs
                // from the request, it is saved, a ProjectModifiedEvent is raised, and the flag is
                // set directly so the views below refresh even if the block raised no changed
                // event.
                if (!Equals(_functionBlockMetaDataRepo.LoadByFunctionBlockUId(data.FunctionBlockId), data.MetaData))
                {
                    _functionBlockMetaDataRepo.Store(data.MetaData);
                    DomainEvents.RaiseWithDeferredCreation(() => new ProjectModifiedEvent());
                    functionBLockChanged = true;
                }

                // Refreshes the function-block library tab, the open editor tab's title built from
                // the resource format and current name, and the description shown for the block's
                // elements.
                if (functionBLockChanged)
                {
                    _libraryPresenter.UpdateStFunctionBlocksTab();
                    _mainPresenter.UpdateTitleDocumentByCalledProgramElementId(functionBlock.UniqueId,
                        string.Format(Resources.ST_FunctionBlockEditor, functionBlock.Name));
                    _mainPresenter.UpdateFunctionBlockElementsDescription(data.MetaData.MetaData.Description,
                        functionBlock.UniqueId);
                }
            }
        }

        /// <summary>
        /// Mirrors ChangeFunctionBlock for functions, listening for FunctionChanged instead. Here
        /// only ids found in the function repository survive the filter, so an invocation of a
        /// function block id is dropped.
        /// </summary>
        public void ChangeFunction(ChangeFunctionRequest data)
        {
            Function? function = _functionRepository.LoadByUniqueId(data.FunctionId) ?? throw new InvalidOperationException();
            var functionChanged = false;


            using (DomainEvents.RegisterHandler<FunctionChanged>(
                       _ => { functionChanged = true; }))
            {
                Guid[]? ids = data.NewFunctionInvocations?.Where(item => _functionRepository.Contains(item)).ToArray();
                if (ids != null && ids.Any())
                {
                    function.ChangeNestedInvokedFunctions(ids);
                }

                function.Apply(new FunctionChanged(
                    data.FunctionId,
                    data.Name,
                    data.Inputs,
                    data.Output,
                    function.Password));

                if (function.GetRecordedEvents().OfType<ProjectModifiedEvent>().Any())
                    _functionRepository.Store(function);

                if (!Equals(_functionMetaDataRepo.LoadByFunctionUId(function.UniqueId), data.MetaData))
                {
                    _functionMetaDataRepo.Store(data.MetaData);
                    DomainEvents.RaiseWithDeferredCreation(() => new ProjectModifiedEvent());
                    functionChanged = true;
                }

                if (functionChanged)
                {
                    _libraryPresenter.UpdateStFunctionsTab();
                    _mainPresenter.UpdateTitleDocumentByCalledProgramElementId(function.UniqueId,
                        string.Format(Resources.ST_FunctionEditor, function.Name));
                    _mainPresenter.UpdateFunctionElementsDescription(data.MetaData.MetaData.Description,
                        function.UniqueId);
                }
            }
        }

        /// <summary>
        /// Looks for a function block with the id first and falls back to a function; if neither
        /// exists, InvalidOperationException is thrown. Each branch registers its
        /// ProjectModifiedEvent handler before changing the source, so callers are relabeled during
        /// the change rather than after it.
        /// </summary>
        public void ChangeSourceCode(string sourceCode, Guid programElementId)
        {
            FunctionBlock? functionBlock = _functionBlockRepository.LoadByUniqueId(programElementId);
            if (functionBlock != null)
            {
                using (DomainEvents.RegisterHandler<ProjectModifiedEvent>(
                           _ => { ChangeModificationLabelsOfUsages(functionBlock); }))
                {
                    // For a block, ChangeSourceCode reports whether anything changed; only then is
                    // its own label updated and the block stored.
                    if (functionBlock.ChangeSourceCode(sourceCode))
                    {
                        functionBlock.ChangeModificationLabel();
                        _functionBlockRepository.Store(functionBlock);
                    }
                }
            }
            else
            {
                Function? function = _functionRepository.LoadByUniqueId(programElementId) 
                                     ?? throw new InvalidOperationException();

                using (DomainEvents.RegisterHandler<ProjectModifiedEvent>(
                           _ => { ChangeModificationLabelsOfUsages(function); }))
                {
                    // The return value here is not used; whether to relabel and store is decided
                    // from the function's recorded events, the same test used in ChangeFunction.
                    function.ChangeSourceCode(sourceCode);

                    if (function.GetRecordedEvents().OfType<ProjectModifiedEvent>().Any())
                    {
                        function.ChangeModificationLabel();
                        _functionRepository.Store(function);
                    }
                }
            }
        }

        /// <summary>
        /// Callers of a function may be functions or function blocks, so each is relabeled and
        /// stored through its own repository. Any other kind of element raises
        /// NotSupportedException partway through, after earlier callers have already been stored.
        /// </summary>
        private void ChangeModificationLabelsOfUsages(Function function)
        {
            foreach (CalledProgramElement usage in GetAllUsages(function))
            {
                if (usage is Function highLevelFunction)
                {
                    highLevelFunction.ChangeModificationLabel();
                    _functionRepository.Store(highLevelFunction);
                    continue;
                }

                if (usage is FunctionBlock nestedFunctionBlock)
                {
                    nestedFunctionBlock.ChangeModificationLabel();
                    _functionBlockRepository.Store(nestedFunctionBlock);
                    continue;
                }

                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Callers of a block are looked up only as function blocks, so every one is stored through
        /// the block repository.
        /// </summary>
        private void ChangeModificationLabelsOfUsages(FunctionBlock functionBlock)
        {
            foreach (FunctionBlock usage in GetAllUsages(functionBlock))
            {
                usage.ChangeModificationLabel();
                _functionBlockRepository.Store(usage);
            }
        }

        /// <summary>
        /// Collects every element that calls the function directly or indirectly, level by level.
        /// The start id is seeded into the seen set, so the function itself is never returned, even
        /// in a call cycle. Each round asks for the callers of the previous round's elements and
        /// drops ids seen in earlier rounds, stopping when a round yields nothing new. Example: F
        /// used by G and block B, G used by B: round one gives G and B, round two finds only B
        /// again, so the result is [G, B].
        /// </summary>
        private IEnumerable<CalledProgramElement> GetAllUsages(Function function)
        {
            var usages = new List<CalledProgramElement>();
            var usagesIdsMap = new HashSet<Guid>();
            IReadOnlyCollection<CalledProgramElement> iteratingHighUsages = new Function[]
            {
                function
            };
            usagesIdsMap.Add(function.UniqueId);

            while (iteratingHighUsages.Any())
            {
                CalledProgramElement[] nextHighUsages = iteratingHighUsages
                    .SelectMany(item => item switch
                    {
                        Function highLevelFunction => GetFunctionUsages(highLevelFunction),
                        FunctionBlock nestedFunctionBlock => GetFunctionBlockUsages(nestedFunctionBlock),
                        _ => throw new NotSupportedException()
                    })
                    .Where(usage => !usagesIdsMap.Contains(usage.UniqueId)).ToArray();

                foreach (CalledProgramElement usage in nextHighUsages)
                {
                    usagesIdsMap.Add(usage.UniqueId);
                    usages.Add(usage);
                }

                iteratingHighUsages = nextHighUsages;
            }

            return usages;
        }

        /// <summary>
        /// Same breadth-first walk, limited to function blocks, since block usages come only from
        /// the block repository.
        /// </summary>
        private IEnumerable<FunctionBlock> GetAllUsages(FunctionBlock functionBlock)
        {
            var usages = new List<FunctionBlock>();
            var usagesIdsMap = new HashSet<Guid>();
            IReadOnlyCollection<FunctionBlock> iteratingHighUsages = new[] {functionBlock};
            usagesIdsMap.Add(functionBlock.UniqueId);

            while (iteratingHighUsages.Any())
            {
                FunctionBlock[] nextHighUsages = iteratingHighUsages
                    .SelectMany(GetFunctionBlockUsages)
                    .Where(usage => !usagesIdsMap.Contains(usage.UniqueId)).ToArray();

                foreach (FunctionBlock usage in nextHighUsages)
                {
                    usagesIdsMap.Add(usage.UniqueId);
                    usages.Add(usage);
                }

                iteratingHighUsages = nextHighUsages;
            }

            return usages;
        }

        /// <summary>
        /// Function callers come first, then function block callers, combined into one sequence of
        /// CalledProgramElement.
        /// </summary>
        private IEnumerable<CalledProgramElement> GetFunctionUsages(Function nestedFunction) =>
            _functionRepository.LoadAllUsages(nestedFunction.UniqueId)
                .Cast<CalledProgramElement>()
                .Concat(_functionBlockRepository.LoadAllUsages(nestedFunction.UniqueId));

        private IEnumerable<FunctionBlock> GetFunctionBlockUsages(FunctionBlock functionBlock) =>
            _functionBlockRepository.LoadAllUsages(functionBlock.UniqueId);
    }
}
