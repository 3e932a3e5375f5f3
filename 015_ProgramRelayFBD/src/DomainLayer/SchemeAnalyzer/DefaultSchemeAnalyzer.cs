/*
 * Builds a relay program from the project diagram on a thread-pool task. Variable indexes are
 * reset, the component list is created, and each project variable is passed through the
 * variable-service chain, with every produced Element reported to the callback. GetNextElement
 * resolves a port connection into the next analysis node, validating macro elements it meets and
 * resetting the variables of each distinct macro document once. A static lock lets only one build
 * run its analysis at a time, and connector highlighting is committed after every outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Nevron.Diagram;
using Nevron.Dom;
using Jalmenex.Compiling;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Commands;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.DomainLayer.SchemeAnalyzer;

internal sealed class DefaultSchemeAnalyzer : BaseSchemeAnalyzer
{
    /// <summary>
    /// Macro documents already met by this analyzer, kept so that each one is reset only once.
    /// </summary>
    private readonly List<Macro> _macroes;
    private readonly IDrawingDocumentRepository _drawingDocumentRepo;
    private readonly CancellationToken _cancellationToken;
    /// <summary>
    /// Static, so it is shared by all instances: builds started from different analyzers also wait
    /// for each other.
    /// </summary>
    private static readonly object _analyzeLock = new object();
    internal DefaultSchemeAnalyzer(DrawingDocument projectDocument, Generator generator,
        IDrawingDocumentRepository drawingDocumentRepo, CancellationToken cancellationToken, BaseRule analysisRule = default) : 
        base(projectDocument,generator,analysisRule)
    {
        _macroes = new List<Macro>();
        _drawingDocumentRepo = drawingDocumentRepo;
        _cancellationToken = cancellationToken;
        
    }

    /// <summary>
    /// Returns default when the port's grandparent node is not an Element. Macro validation throws
    /// before AddMacro, so a rejected macro is never recorded.
    /// </summary>
    protected override AnalysisNode GetNextElement(PortConnection portNext, DataCompiler dataCompiler)
    {
        if (portNext.ParentNode.ParentNode is not Element nextElement) 
            return default;

        if (nextElement is ElementMacro elementMacro)
        {
            ValidateMacroDocument(elementMacro);
            AddMacro(elementMacro.MacroDocument as Macro);
        }

        return new AnalysisNode(nextElement.GetElementFromPort(portNext, _drawingDocumentRepo, dataCompiler), portNext);
    }

    /// <summary>
    /// Each recognised problem throws a CompilerException with ClassError.Event, and any other
    /// document type passes without error. For obsolete and missing macros, a
    /// ScrollToElementCommand is attached and its hash code is formatted into the message.
    /// </summary>
    private static void ValidateMacroDocument(ElementMacro elementMacro)
    {
        switch (elementMacro.MacroDocument)
        {
            case RecursiveMacro:
                throw new CompilerException(string.Format(Resources.CompilerRecursionMessage, elementMacro),
                    new[] { elementMacro }, ClassError.Event);
            // The message depends on whether the macro has a root element; the error points at
            // that root when there is one, otherwise at the macro element.
            case ObsoleteMacro _:
            {
                var command = new ScrollToElementCommand(elementMacro);

                var rootElement = elementMacro.GetRootElement();
                throw new CompilerException(
                    string.Format(
                        rootElement == null
                            ? Resources.String146
                            : Resources.EditMacroToResolveConflict,
                        command.GetHashCode()),
                    new INNode[] { rootElement ?? (INNode)elementMacro }, ClassError.Event, command);
            }
            // Unlike the obsolete case, the error always points at the macro element itself, even
            // when a root element exists.
            case MissingMacro:
            {
                var command = new ScrollToElementCommand(elementMacro);
                throw new CompilerException(
                    string.Format(elementMacro.GetRootElement() == null
                            ? Resources.LoadMissingMacroTemplate
                            : Resources.EditMacroToResolveMissingTemplate,
                        command.GetHashCode()), new INNode[] { elementMacro }, ClassError.Event, command);
            }
        }
    }

    /// <summary>
    /// IndexOf compares with Equals, so a macro reached through several ports is reset once. For
    /// example, with two ports into the same macro, the second call returns early.
    /// </summary>
    private void AddMacro(Macro macro)
    {
        if (_macroes.IndexOf(macro) >= 0)
            return;
        ResetMacroVariables(macro);
        _macroes.Add(macro);
    }

    private static void ResetMacroVariables(DrawingDocument macro)
    {
        ResetVariableIndexes(macro);
    }

    /// <summary>
    /// Passing the token to StartNew means a build cancelled before the task starts never runs; the
    /// failure then surfaces at the await.
    /// </summary>
    public override async Task<ProgramItem> CreateProgramAsync(IAnalizeVariableService analizeVariableService,
        Action<Element> callback = null)
    {
        var program = _generator.CreateProgram();

        try
        {
            var task = Task.Factory.StartNew(() =>
                {
                    var gotLock = false;
                    try
                    {
                        // The ref flag records whether the lock was really taken, so the finally
                        // block exits only a lock that this thread holds.
                        System.Threading.Monitor.Enter(_analyzeLock, ref gotLock);
                        // Resetting first makes each build number the project variables from
                        // scratch instead of continuing the previous build's indexes.
                        ResetVariableIndexes(_projectDocument);
                        var compilerData = new DataCompiler(program);
                        CreateListComponent(program, compilerData, _cancellationToken, callback);
                        // SelectMany is lazy, so each variable service runs as the loop advances.
                        // OfType drops building elements that are not Elements, and those never
                        // reach the callback.
                        foreach (var element in _projectDocument.ManagerInfoVariables.GetVariables().SelectMany(
                                     item => analizeVariableService.Analize(item, program, compilerData,
                                         _cancellationToken)).OfType<Element>())
                        {
                            callback?.Invoke(element);
                        }

                        // The result is materialised inside the lock, so no analysis work escapes
                        // it.
                        return compilerData.GetAnalysisResult().ToList();
                    }
                    finally
                    {
                        if (gotLock) System.Threading.Monitor.Exit(_analyzeLock);
                    }
                },
                _cancellationToken, TaskCreationOptions.None, TaskScheduler.Default);


            var itemsForBuild = await task.WithAggregatedExceptions();

            return new ProgramItem(program, itemsForBuild, _projectDocument.UniqueId);
        }
        finally
        {
            // Connector changes are committed whether the build succeeds, fails or is cancelled,
            // after the highlights that the walk has posted to the window's thread.
            await Task.Yield();
            _projectDocument.CommitConnectorsFlash();
        }
    }

    /// <summary>
    /// Does nothing here; this analyzer's work happens in CreateProgramAsync.
    /// </summary>
    internal override void Analyze(Jalmenex.General.Interfaces.IBuilderFacade buildingFacade)
    {
    }
}
