/*
 * Compiles a scheme for relays without containers. CompilingAsync builds the rules and lets
 * DefaultSchemeAnalyzer turn the document into a ProgramItem; each analyzed element goes first to
 * the caller's callback, then to the rules. It then gathers configuration parameters and raises
 * CompilationStartedEvent. Only after that does it write the code to the stream through the base
 * Compiling, under a lock shared by all instances of this class.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DomainTemplates;
using Jalmenex.Compiling;
using Jalmenex.ProgrammableRelay;
using Nevron.Diagram.WinForm;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.SchemeAnalyzer;
using ProgramRelayFBD.DomainLayer.VariableDescriptors.VariableReferences.Specifications;

namespace ProgramRelayFBD.DomainLayer.Compilers;

/// <summary>
/// Компилятор схемы для реле без контейнеров: программа схемы собирается генератором логики
/// устройства.
/// </summary>
internal sealed class Compiler : BaseCompiler
{
    /// <summary>
    /// Разбор и сборка программ всех компиляторов процесса идут по одной.
    /// </summary>
    private static readonly object _lock = new();

    private readonly GeneratorBaseFactory _generatorFactory;

    private readonly IDrawingDocumentRepository _drawingDocumentRepo;

    internal Compiler(
        NDrawingView view,
        DeviceDescription deviceDescription,
        GeneratorBaseFactory generatorFactory,
        IFormView mainForm,
        IProjectSettingsModelRepository projectSettingsModelRepo,
        IDrawingDocumentRepository drawingDocumentRepo)
        : base(view, deviceDescription, mainForm)
    {
        _generatorFactory = generatorFactory ?? throw new ArgumentNullException(nameof(generatorFactory));
        // Not checked for null; it is passed as it is to the analyzer.
        _drawingDocumentRepo = drawingDocumentRepo;
    }

    protected override void ResetListErrorElements()
    {
        ((DrawingDocument)_document).ResetListErrorElements();
    }

    public override async Task<ProgramItem> CompilingAsync(Stream stream, CancellationToken cancellationToken, Action<Element> getElement)
    {
        DrawingDocument project = (DrawingDocument)_document;
        // The cast throws InvalidCastException if the factory makes any other generator type.
        GeneratorDefault generator = (GeneratorDefault)_generatorFactory.CreateGenerator(_deviceDescription);
        // The form presenter comes first among the configuration parameters; the analyzer's
        // parameters are added after the program is built.
        _configParameters.Add(_mainForm.Presenter);

        // The same rule instance goes to the analyzer and is run on every element in the callback
        // below.
        var rules = CreateRules(project);
        var analyzer = new DefaultSchemeAnalyzer(project, generator, _drawingDocumentRepo, cancellationToken, rules);
        ProgramItem programItem = await TaskExtensions.WithAggregatedExceptions(
            analyzer.CreateProgramAsync(
                new AnalizeVariablesWithExternalReferencesOnly(
                    new VariableWithExternalReferencesOnlySpecification(),
                    null),
                el =>
                {
                    getElement?.Invoke(el);
                    rules.Run(el);
                }));

        _configParameters.AddRange(analyzer.GetConfigParameters());
        await TaskExtensions.WithAggregatedExceptions(
            DomainEvents.RaiseWithDeferredCreationAsync(
                () => new CompilationStartedEvent(generator)));

        await TaskExtensions.WithAggregatedExceptions(Task.Factory.StartNew(() =>
        {
            lock (_lock)
            {
                // Checked again once the lock is held, since waiting for another compilation can
                // take long.
                cancellationToken.ThrowIfCancellationRequested();
                Compiling(generator, programItem, stream, cancellationToken);
            }
        }, cancellationToken, TaskCreationOptions.None, TaskScheduler.Default));
        // Raised only when every step above finished; an exception or a cancellation skips it.
        FireCompletedAnalysis(programItem);
        return programItem;
    }

    private BaseRule CreateRules(DrawingDocument project)
    {
        var storageDescriptions = project.DeviceDescription.Architecture.GetNetworkDescriptions();
        // When the device architecture has network storages, the single-net storage check is added
        // under the exclusive-element rule. With none, only the exclusive-element rule runs.
        if (storageDescriptions.Any())
        {
            return new ExclusiveElementRule(_mainForm, new SingleNetStorageVariableCheckRule(storageDescriptions));
        }

        return new ExclusiveElementRule(_mainForm);
    }
}
