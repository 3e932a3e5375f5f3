using System;
using System.Threading.Tasks;
using System.Windows;
using Nevron.Diagram;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General.Interfaces;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    /// <summary>
    /// Интерфейс основной формы
    /// </summary>
    public interface IMainPresenter
    {
        /// <summary>
        /// Обновляет имя файла в заголовке
        /// </summary>
        /// <param name="doc">Документ</param>
        void UpdateTitleDocument(IDocument doc);

        /// <summary>
        /// Opens a tab for an ST code element; the code element id keys the tab.
        /// </summary>
        void AddNewTabByStCodeElement(Guid codeElementId, UIElement control, string title);

        /// <summary>
        /// Closes the tab keyed by that code element id.
        /// </summary>
        void RemoveTabByStCodeElementId(Guid codeElementId);

        /// <summary>
        /// isNewDocument marks a document that has not come from a file yet.
        /// </summary>
        void AddTabOfProjectDocument(DrawingDocument document, string nameDocument, bool isNewDocument);

        /// <summary>
        /// Переключиться на функцию по известному uniqueID функции
        /// </summary>
        /// <param name="functionId">Идентификатор функции <see cref="DomainLayer.ST.Function"/></param>
        /// <param name="startLine">Строка, с которой необходимо выделить текст</param>
        /// <param name="startColumn">Индекс символа, в столбце, с которого необходимо выделить текст</param>
        /// <param name="endLine">Строка, до которой необходимо выделить текст</param>
        /// <param name="endColumn">Индекс символа, в столбце, до которого необходимо выделить текст</param>
        void ShowDocumentByFunctionId(Guid functionId, int startLine = 0, int startColumn = 0, int endLine = 0, int endColumn = 0);

        /// <summary>
        /// Переключиться на функциональный блок по известному uniqueID функционального блока
        /// </summary>
        /// <param name="functionBlockId">Идентификатор функционального блока <see cref="DomainLayer.ST.FunctionBlock"/></param>
        /// <param name="startLine">Строка, с которой необходимо выделить текст</param>
        /// <param name="startColumn">Индекс символа, в столбце, с которого необходимо выделить текст</param>
        /// <param name="endLine">Строка, до которой необходимо выделить текст</param>
        /// <param name="endColumn">Индекс символа, в столбце, до которого необходимо выделить текст</param>
        void ShowDocumentByFunctionBlockId(Guid functionBlockId, int startLine = 0, int startColumn = 0, int endLine = 0, int endColumn = 0);

        /// <summary>
        /// Renames the tab of a called program element, for example after the element is renamed.
        /// </summary>
        void UpdateTitleDocumentByCalledProgramElementId(Guid calledProgramElementId, string newTitle);

        /// <summary>
        /// Returns the tab showing that called program element.
        /// </summary>
        NUIDocument GetTabByCalledProgramElementId(Guid calledProgramElementId);

        /// <summary>
        /// Returns the document behind a called program element's tab.
        /// </summary>
        IDocument GetCalledProgramElementDocumentById(Guid calledProgramElementId);

        /// <summary>
        /// Puts the tab of a called program element into simulation mode.
        /// </summary>
        void SwitchTabToSimulationModeByCalledProgramElementId(Guid calledProgramElementId);

        /// <summary>
        /// Brings to the front the tab of the document with this id.
        /// </summary>
        void ActivateTabByDocumentId(Guid documentUid);

        /// <summary>
        /// Activates the element's tab and returns it.
        /// </summary>
        NUIDocument ActivateTabByCalledProgramElementId(Guid calledProgramElementId);

        /// <summary>
        /// Asynchronous because the canvas may have to load or lay out first.
        /// </summary>
        Task ScrollCanvasToNode(NModel node);

        /// <summary>
        /// Passes a new function description to the scheme elements of that function.
        /// </summary>
        void UpdateFunctionElementsDescription(string description, Guid functionGuid);

        /// <summary>
        /// Passes a new function block description to the scheme elements of that block.
        /// </summary>
        void UpdateFunctionBlockElementsDescription(string description, Guid functionBlockGuid);
    }
}
