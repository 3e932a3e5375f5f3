/*
 * Drives the library panel. It updates the function and function block tabs, manages macros in the
 * library and their instances, and finds drawings that use a macro by unique id. It also asks the
 * user about functions or blocks that are in use, and adds elements to their groups.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Nevron.Diagram;
using Nevron.Dom;
using ProgramRelayFBD.Macroes;

namespace ProgramRelayFBD.ApplicationLayer
{
    public interface ILibraryPresenter
    {
        void UpdateStFunctionsTab();
        void UpdateStFunctionBlocksTab();
        DialogResult ShowFunctionUsedDialog();
        DialogResult ShowFunctionBlockUsedDialog();
        IEnumerable<NDrawingDocument> FindMacroUsages(Guid macroUId);
        void ClearMacroCollection();
        void RemoveNodeFromLibraryDocument(INNode node, NLibraryDocument libraryDocument);
        void AddMacroInstance(Macro macro);
        void ActivateMacroGroup();
        void AddMacroToLibrary(Macro macro);
        void RemoveMacroFromLibraryByUniqueId(Guid macroUId);
        /// <summary>
        /// ShowProgress, ReportProgress and HideProgress make up one progress sequence; maxValue
        /// may be null.
        /// </summary>
        void ShowProgress(int? maxValue = null);
        void HideProgress();
        void ReportProgress(int value);
        void ActivateStFunctionGroup();
        void ActivateStFunctionBlockGroup();
        void AddStFunctionToLibrary(INDiagramElement element, string title, string description);
        void AddStFunctionBlockToLibrary(INDiagramElement element, string title, string description);
    }
}
