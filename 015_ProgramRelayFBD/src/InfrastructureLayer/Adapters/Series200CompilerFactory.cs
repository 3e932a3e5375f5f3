/*
 * Builds the Series 200 compiler, which gets a sequence of scheme analyzers in addition to what
 * the default compiler receives. The sequence comes from an iterator that reads the main
 * presenter's visualization module when it is enumerated. So whether the screen-manager analyzer
 * is included depends on that module at enumeration time, not at the moment the compiler is
 * created.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    using Jalmenex.ExternalInterfaces;
    using ProgramRelayFBD.ApplicationLayer;
    using ProgramRelayFBD.DomainLayer;
    using ProgramRelayFBD.DomainLayer.Compilers;
    using ProgramRelayFBD.DomainLayer.SchemeAnalyzer;
    using ProgramRelayFBD.DomainLayer.Series200;
    using ProgramRelayFBD.Presenters;
    using System.Collections.Generic;

    internal sealed class Series200CompilerFactory : ICompilerFactory
    {
        private readonly IFormView _formMain;
        private readonly GeneratorBaseFactory _generatorFactory;
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;
        private readonly IDrawingDocumentRepository _drawingDocumentRepo;

        public Series200CompilerFactory(IFormView formMain, GeneratorBaseFactory generatorFactory, IProjectSettingsModelRepository projectSettingsModelRepo, IDrawingDocumentRepository drawingDocumentRepo)
        {
            _formMain = formMain;
            _generatorFactory = generatorFactory;
            _projectSettingsModelRepo = projectSettingsModelRepo;
            _drawingDocumentRepo = drawingDocumentRepo;
        }

        /// <summary>
        /// The analyzer sequence is passed unevaluated. Each time the compiler enumerates it,
        /// GetAnalyzers runs again and creates fresh analyzer instances.
        /// </summary>
        public BaseCompiler CreateCompiler(DrawingView view, Jalmenex.ProgrammableRelay.DeviceDescription deviceDescription, bool isUpdatesIndicators = true)
            => new CompilerSeries200(view, deviceDescription, _generatorFactory, GetAnalyzers(_formMain.Presenter), _formMain, _projectSettingsModelRepo, _drawingDocumentRepo);

        /// <summary>
        /// Yields the Modbus master analyzer first and the device-modules analyzer last. The
        /// screen-manager analyzer is yielded between them only when the presenter currently has a
        /// non-null visualization module.
        /// </summary>
        private static IEnumerable<BaseAnalyzer> GetAnalyzers(FormPresenter mainPresenter)
        {
            yield return new AnalyzerMasterModbus();
            IModuleVisualization modModbus = mainPresenter.VisualizationModule;
            if (modModbus != null)
            {
                yield return new AnalyzerManagerScreens(modModbus);
            }

            yield return new DeviceModulesAnalyzer();
        }
    }
}
