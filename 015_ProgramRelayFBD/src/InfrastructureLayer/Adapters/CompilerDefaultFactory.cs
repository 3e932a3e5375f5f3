/*
 * Builds the standard compiler for a given drawing view and device description. The form,
 * generator factory and the project-settings and drawing-document repositories are captured once
 * at construction and handed to every compiler it creates.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    using ProgramRelayFBD.ApplicationLayer;
    using ProgramRelayFBD.DomainLayer;
    using ProgramRelayFBD.DomainLayer.Compilers;

    internal sealed class CompilerDefaultFactory : ICompilerFactory
    {
        private readonly IFormView _formMain;
        private readonly GeneratorBaseFactory _generatorFactory;
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;
        private readonly IDrawingDocumentRepository _drawingDocumentRepo;

        public CompilerDefaultFactory(IFormView formMain, GeneratorBaseFactory generatorFactory, IProjectSettingsModelRepository projectSettingsModelRepo, IDrawingDocumentRepository drawingDocumentRepo)
        {
            _formMain = formMain;
            _generatorFactory = generatorFactory;
            _projectSettingsModelRepo = projectSettingsModelRepo;
            _drawingDocumentRepo = drawingDocumentRepo;
        }

        /// <summary>
        /// Creates a new Compiler on each call. All compilers from one factory share the same four
        /// injected collaborators, so any state held in those repositories is seen by each of them.
        /// </summary>
        public BaseCompiler CreateCompiler(DrawingView view, Jalmenex.ProgrammableRelay.DeviceDescription deviceDescription, bool isUpdatesIndicators = true)
            => new Compiler(view, deviceDescription, _generatorFactory, _formMain, _projectSettingsModelRepo, _drawingDocumentRepo);
    }
}
