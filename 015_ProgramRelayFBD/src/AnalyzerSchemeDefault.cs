/*
 * Runs the base graph walk for one drawing on a pool thread, under a lock shared by every
 * instance, and wraps the builders into a single ProgramItem. It then runs each child analyzer in
 * order and appends its items. While resolving ports, macro elements have their documents checked,
 * and each distinct macro's variable indexes are reset once per analyzer.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Nevron.Diagram;
using Nevron.Dom;
using Jalmenex.Compiling;
using Jalmenex.ExternalInterfaces;
using Jalmenex.General.Interfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD
{
    internal sealed class AnalyzerSchemeDefault : AnalyzerSchemeBase
    {
        private readonly List<AnalyzerSchemeBase> _childrenAnalyzers;
        private readonly List<Macro> _macroes;
        private readonly CancellationToken _cancellationToken;
        /// <summary>
        /// The lock is static, so at most one walk runs at a time across all instances. This also
        /// covers the static writing flag and the index resets.
        /// </summary>
        private static readonly object _analyzeLock = new object();

        internal AnalyzerSchemeDefault(DrawingDocument document, Generator generator, CancellationToken cancellationToken,
            AnalysisBaseRule analysisRule = null, IList<AnalyzerSchemeBase> childrenAnalyzers = null)
            : base(document, generator, analysisRule)
        {
            // The children are copied, so later changes to the caller's list do not affect this
            // analyzer.
            _childrenAnalyzers = new List<AnalyzerSchemeBase>(childrenAnalyzers ?? new AnalyzerSchemeBase[0]);
            _macroes = new List<Macro>();
            _cancellationToken = cancellationToken;
        }

        protected override Element GetNextElement(PortConnection portNext)
        {
            // The owning element is the port's grandparent node. When it is not an Element, null
            // is returned.
            var elementNext = ((NDiagramNode) portNext).ParentNode.ParentNode as Element;
            if (elementNext == null) return null;

            var macro = elementNext as ElementMacro;
            if (macro != null)
            {
                ValidateMacroDocument(macro);
                AddMacro((Macro) macro.MacroDocument);
            }
            // The result comes from the element's own lookup for that port, not necessarily from
            // elementNext itself.
            return elementNext.GetElementFromPort(portNext);
        }

        private static void ValidateMacroDocument(ElementMacro elementMacro)
        {
            var document = elementMacro.MacroDocument;
            // Recursive macros always fail. Obsolete macros fail with a message that depends on
            // whether the macro element is top-level. Any other document passes.
            switch (document)
            {
                case RecursiveMacro _:
                    throw new CompilerException(string.Format(Resources.CompilerRecursionMessage, elementMacro),
                        new[] {elementMacro});

                case ObsoleteMacro _:
                    throw new CompilerException(
                        elementMacro.GetRootElement() == null
                            ? Resources.String146
                            : Resources.EditMacroToResolveConflict, new[] {elementMacro});
            }
        }

        private void AddMacro(Macro macro)
        {
            // The list lives as long as the analyzer, so a macro's indexes are reset only the
            // first time this analyzer reaches it.
            if (_macroes.IndexOf(macro) >= 0) return;

            ResetMacroVariables(macro);
            _macroes.Add(macro);
        }

        private static void ResetMacroVariables(DrawingDocument macro)
        {
            ResetVariableIndexes(macro);
        }

        public override async Task<List<ProgramItem>> CreateProgramItemsAsync(bool isWritingProgram, Action<Element> callback = null)
        {
            var programItems = new List<ProgramItem>();
            var program = _generator.CreateProgram();
            try
            {
                // The token is passed to StartNew, so a request cancelled before start keeps the
                // walk from running at all.
                var builders = await Task.Factory.StartNew(() =>
                {
                    lock (_analyzeLock)
                    {
                        // Indexes are reset inside the lock, right before the walk, so they start
                        // fresh for each call.
                        ResetVariableIndexes(_drawingDocument);
                        return CreateListComponent(program, isWritingProgram, new DataCompiler(program), _cancellationToken, callback);
                    }
                }, _cancellationToken, TaskCreationOptions.None, TaskScheduler.Default).WithAggregatedExceptions();
                programItems.Add(new ProgramItem(program, builders, _drawingDocument.UniqueId));
            }
            finally
            {
                // Connector flashes are committed whether the walk succeeds or throws. If it
                // throws, no child analyzer runs.
                _drawingDocument.CommitConnectorsFlash();
            }
            // Children run one after another with the same flag and callback, and their items
            // follow this drawing's item.
            foreach (var analyzer in _childrenAnalyzers)
            {
                var childProgramItems = await analyzer.CreateProgramItemsAsync(isWritingProgram, callback).WithAggregatedExceptions();
                programItems.AddRange(childProgramItems);
            }

            return programItems;
        }

        internal override void Analyze(IBuilderFacade buildingFacade)
        {
        }
    }
}
