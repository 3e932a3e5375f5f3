/*
 * Creates Series 200 compilers and their build environment from the main form's presenter. Each
 * compiler gets the shared generator factory, the main form, and a set of scheme analyzers made
 * for it.
 */
using System.Collections.Generic;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.Series200;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.GeneratorsOfCompilingMessage;
using ProgramRelayFBD.DomainLayer.SchemeAnalyzer;
using ProgramRelayFBD.DomainLayer.Series200;

namespace ProgramRelayFBD.InfrastructureLayer
{
    internal sealed class Series200CompilerFactory : ICompilerFactory
    {
        private readonly IFormView _formMain;
        private readonly GeneratorBaseFactory _generatorFactory;

        public Series200CompilerFactory(IFormView formMain, GeneratorBaseFactory generatorFactory)
        {
            _formMain = formMain;
            _generatorFactory = generatorFactory;
        }

        /// <summary>
        /// isUpdatesIndicators defaults to true and is copied into the compiler's
        /// IsUpdatesIndicators.
        /// </summary>
        public BaseCompiler CreateCompiler(DrawingView view, DeviceDescription deviceDescription, bool isUpdatesIndicators = true)
        {
            return new CompilerSeries200(view, deviceDescription, _generatorFactory, GetAnalyzers(_formMain.Presenter), _formMain)
            {
                IsUpdatesIndicators = isUpdatesIndicators
            };
        }

        /// <summary>
        /// The iterator is lazy, so the visualization module is read when the compiler enumerates
        /// it, not in CreateCompiler. The screens analyzer is added only when that module exists,
        /// followed by the Modbus master and device module analyzers, in that order.
        /// </summary>
        private static IEnumerable<BaseAnalyzer> GetAnalyzers(FormPresenter mainPresenter)
        {
            var visualization = mainPresenter.VisualizationModule;
            if (visualization != null)
                yield return new AnalyzerManagerScreens(visualization);
            yield return new AnalyzerMasterModbus();
            yield return new DeviceModulesAnalyzer();
        }

        public IBuildEnvironment CreateBuildEnvironment(DeviceDescription deviceDescription)
        {
            // The environment is built from the presenter alone.
            return new DefaultBuildEnvironment(_formMain.Presenter);
        }
    }
}
