/*
 * A visualization module is a command processor set up from a display descriptor. It offers screen
 * copy/paste, a pre-build analysis step, a build step, and a visualization tree for an editor
 * host.
 */
using CommandProcessor;
using Jalmenex.General.Interfaces;

namespace Jalmenex.ProgrammableRelayGeneral.Interfaces
{
    public interface IVisualizationModule : ICommandProcessor
    {
        void InitializeModule(IDisplayDescriptor displayDescriptor);
        IScreenCopyPasteService CopyPasteService { get; }
        void AnalizeBeforeBuilding(IBuilderFacade builderFacade);
        void Build(IVisualizationBuilderFacade builderFacade);
        IVisualizationTree GetVisualizationTree(IVisualizationEditorHost editor);
    }
}
