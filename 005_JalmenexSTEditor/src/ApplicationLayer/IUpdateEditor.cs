using System.Collections.Generic;
using StParser;

namespace Jalmenex.STEditor.ApplicationLayer
{
    /// <summary>
    /// Brings the results of compiling into the editors.
    /// </summary>
    public interface IUpdateEditor
    {
        void UpdateErrors(IEnumerable<ProgramError> errors, string sourceFileId);
        void SetTextToEditor(string text, string sourceFileId);
        void LockEditors();
        void UnlockEditors();
        IEnumerable<string> GetOpenEditorCompilationUnitIds();
    }
}
