/*
 * Creates compilers and build environments for the FBD program. Every Compiler it makes receives
 * the form view and the generator factory given to the constructor.
 */
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.Series200;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.Presenters;

namespace ProgramRelayFBD.InfrastructureLayer
{
    internal sealed class CompilerDefaultFactory : ICompilerFactory
    {
        private readonly IFormView _formMain;
        private readonly GeneratorBaseFactory _generatorFactory;

        public CompilerDefaultFactory(IFormView formMain, GeneratorBaseFactory generatorFactory)
        {
            _formMain = formMain;
            _generatorFactory = generatorFactory;
        }

        #region Implementation of ICompilerFactory

        public BaseCompiler CreateCompiler(DrawingView view, DeviceDescription deviceDescription, bool isUpdatesIndicators = true)
        {
            // isUpdatesIndicators defaults to true, so a caller that omits it gets a compiler that
            // updates indicators.
            return new Compiler(view, deviceDescription, _generatorFactory, _formMain)
            {
                IsUpdatesIndicators = isUpdatesIndicators,
            };
        }

        public IBuildEnvironment CreateBuildEnvironment(DeviceDescription deviceDescription)
        {
            // The deviceDescription argument is not used; the environment is built only from the
            // form's presenter.
            return new DefaultBuildEnvironment(_formMain.Presenter);
        }

        #endregion Implementation of ICompilerFactory
    }
}
