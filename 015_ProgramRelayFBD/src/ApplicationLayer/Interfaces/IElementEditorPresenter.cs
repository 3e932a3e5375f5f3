/*
 * Opens function and function block documents by Guid with an optional line and column span, all
 * four values defaulting to 0. A separate asynchronous call opens a document editor and takes an
 * optional failure callback.
 */
using System;
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer.Interfaces;

public interface IElementEditorPresenter
{
    void ShowDocumentByFunctionId(Guid functionId, int startLine = 0, int startColumn = 0, int endLine = 0,
        int endColumn = 0);
    void ShowDocumentByFunctionBlockId(Guid functionBlockId, int startLine = 0, int startColumn = 0,
        int endLine = 0, int endColumn = 0);
    Task ShowDocumentEditor(Guid documentId, Action<string> failedCallback = null);
}
