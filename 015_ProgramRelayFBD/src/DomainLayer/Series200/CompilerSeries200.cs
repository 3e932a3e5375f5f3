/*
 * Turns the drawing held by the base compiler into a ProgramItem for one device description,
 * writing the compiled output to a caller-supplied stream. The generator comes from the factory
 * and must be a GeneratorSeries200. A DefaultSchemeAnalyzer builds the program and passes each
 * element through the caller's callback and a rule chain chosen by whether the device has network
 * storage. Presenter and analyzer config parameters are appended to the shared _configParameters
 * list, and a CompilationStartedEvent is raised. The part analyzers and final compilation then run
 * on a thread-pool task under a static lock, and completion is fired only if all of that succeeds.
 */
using DomainTemplates;
using Jalmenex.Compiling;
using Jalmenex.General.Interfaces;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Exceptions;
using ProgramRelayFBD.ApplicationLayer.Series200;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.SchemeAnalyzer;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Variables;
using ProgramRelayFBD.DomainLayer.VariableDescriptors.VariableReferences.Specifications;
using Nevron.Diagram.WinForm;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ProgramRelayFBD.Analytics;

namespace ProgramRelayFBD.DomainLayer.Series200;

internal sealed class CompilerSeries200 : BaseCompiler
{
    /// <summary>
    /// Static, so the analyze-and-compile step of every CompilerSeries200 instance is serialized,
    /// not just calls on one instance.
    /// </summary>
    private static readonly object _lock = new();

    private readonly GeneratorBaseFactory _generatorFactory;

    private readonly IEnumerable<BaseAnalyzer> _analyzers;

    private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;

    private readonly IDrawingDocumentRepository _drawingDocumentRepo;

    internal CompilerSeries200(
        NDrawingView view,
        DeviceDescription deviceDescription,
        GeneratorBaseFactory generatorFactory,
        IEnumerable<BaseAnalyzer> analyzers,
        IFormView mainForm,
        IProjectSettingsModelRepository projectSettingsModelRepo,
        IDrawingDocumentRepository drawingDocumentRepo)
        : base(view, deviceDescription, mainForm)
    {
        _analyzers = analyzers;
        _projectSettingsModelRepo = projectSettingsModelRepo;
        _drawingDocumentRepo = drawingDocumentRepo;
        _generatorFactory = generatorFactory ?? throw new ArgumentNullException(nameof(generatorFactory));
    }

    protected override void ResetListErrorElements()
    {
        ((DrawingDocument)_document).ResetListErrorElements();
    }

    public override async Task<ProgramItem> CompilingAsync(Stream stream, CancellationToken cancellationToken, Action<Element> getElement)
    {
        DrawingDocument project = (DrawingDocument)_document;
        // The cast throws InvalidCastException if the factory returns another generator type for
        // this device description.
        GeneratorSeries200 generator = (GeneratorSeries200)_generatorFactory.CreateGenerator(_deviceDescription);
        GeneratorDefault generatorLogic = generator.GeneratorLogic;
        // Added before the analyzer's parameters (appended after program creation), so the
        // presenter comes first in the list.
        _configParameters.Add(_mainForm.Presenter);

        var rules = CreateRules(project);
        var analyzer = new DefaultSchemeAnalyzer(project, generatorLogic, _drawingDocumentRepo, cancellationToken, rules);
        // The specification limits which variables are analyzed to those with external references
        // only.
        ProgramItem programItem = await TaskExtensions.WithAggregatedExceptions(
            analyzer.CreateProgramAsync(
                new AnalizeVariablesWithExternalReferencesOnly(
                    new VariableWithExternalReferencesOnlySpecification(),
                    null),
                el =>
                {
                    // The caller's callback may be null and runs before the rules see the element.
                    getElement?.Invoke(el);
                    rules.Run(el);
                }));

        var buildingFacade = new BuilderFacade(
            programItem.Program,
            generator,
            project.GetVariablesSource());

        _configParameters.AddRange(analyzer.GetConfigParameters());
        await TaskExtensions.WithAggregatedExceptions(
            DomainEvents.RaiseWithDeferredCreationAsync(
                () => new CompilationStartedEvent(generatorLogic)));

        // The token is also passed to StartNew, so a cancellation requested before the task starts
        // prevents the work from running at all.
        await TaskExtensions.WithAggregatedExceptions(Task.Factory.StartNew(() =>
        {
            lock (_lock)
            {
                try
                {
                    AnalyzeParts(_analyzers, buildingFacade);
                    // Cancellation is checked between the part analyzers and code generation, so
                    // compiling is skipped if a cancel arrives while analyzers run.
                    cancellationToken.ThrowIfCancellationRequested();
                    Compiling(generator, programItem, stream, cancellationToken);
                }
                catch (InvalidReferenceException invalidReferenceException)
                {
                    AnalyticsFacade.Instance.SendExceptionInfo(invalidReferenceException);
                    // The reference error is reported to analytics and rethrown as a
                    // CompilerException carrying only its message; the original exception is not
                    // attached.
                    throw new CompilerException(invalidReferenceException.Message);
                }
            }
        }, cancellationToken, TaskCreationOptions.None, TaskScheduler.Default));
        FireCompletedAnalysis(programItem);
        return programItem;
    }

    /// <summary>
    /// With network descriptions, the storage check is passed into the register rule, which is
    /// passed into ExclusiveElementRule; otherwise ExclusiveElementRule is used alone.
    /// </summary>
    private BaseRule CreateRules(DrawingDocument project)
    {
        var storageDescriptions = project.DeviceDescription.Architecture.GetNetworkDescriptions();
        if (storageDescriptions.Any())
        {
            var networkRule = new SingleNetStorageVariableCheckRule(storageDescriptions);
            var registerNetworkRule = new RegisterNetworkVariableRule(_projectSettingsModelRepo, networkRule);
            return new ExclusiveElementRule(_mainForm, registerNetworkRule);
        }

        return new ExclusiveElementRule(_mainForm);
    }

    private static void AnalyzeParts(
        IEnumerable<BaseAnalyzer> analyzers,
        IBuilderFacade buildingFacade)
    {
        foreach (BaseAnalyzer analyzer in analyzers)
        {
            // Each analyzer sees the same facade in enumeration order, so later analyzers observe
            // changes made by earlier ones.
            analyzer.Analyze(buildingFacade);
        }
    }
}
