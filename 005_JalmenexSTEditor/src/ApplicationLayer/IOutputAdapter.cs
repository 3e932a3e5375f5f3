/*
 * Declares the outgoing calls an implementer receives: undo and redo availability per unit id,
 * requests to navigate to a function or function block by source id with NavigationData, and
 * notices of changed units or source text.
 */
using Jalmenex.STLanguage.Application.BoundaryObjects;

namespace Jalmenex.STEditor.ApplicationLayer
{
    public interface IOutputAdapter
    {
        void NotifyOnUndoRedoChanged(string unitUniqueId, bool canUndo, bool canRedo);
        void RequestNavigationToFunction(string targetSourceUniqueId, Jalmenex.STEditor.ApplicationLayer.BoundaryObjects.NavigationData navigationData);
        void RequestNavigationToFunctionBlock(string targetSourceUniqueId, Jalmenex.STEditor.ApplicationLayer.BoundaryObjects.NavigationData navigationData);
        void NotifyOnFunctionChanged(CompilationUnitData unitData);
        void NotifyOnFunctionBlockChanged(CompilationUnitData unitData);
        void NotifyOnSourceCodeChanged(string sourceCode, string sourceFileId);
    }
}
