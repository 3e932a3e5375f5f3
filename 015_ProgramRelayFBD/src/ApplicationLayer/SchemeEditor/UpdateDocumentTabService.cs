/*
 * Refreshes the tab caption and tooltip of an open document in the Nevron document manager. The
 * tab is found by reference equality between the given document and the Document of each tab's
 * main view. If no tab matches, the call does nothing. The caption is the title plus "*" when the
 * document is modified. Caption and tooltip are assigned only when they differ from the current
 * values.
 */
using System;
using System.Linq;
using Nevron.UI.WinForm.Controls;
using Nevron.UI.WinForm.Docking;
using Jalmenex.ExternalInterfaces;
using Jalmenex.General;
using Jalmenex.General.Interfaces;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    public sealed class UpdateDocumentTabService
    {
        private readonly NDocumentManager _documentManager;

        #region Constructors

        public UpdateDocumentTabService(NDocumentManager documentManager)
        {
            _documentManager = documentManager;
        }

        #endregion

        #region Public methods

        public void UpdateDocumentTab(IDocument document)
        {
            if (document == null)
            {
                throw new ArgumentNullException(nameof(document));
            }

            // Tabs whose client is not an IViewPanel, or whose panel has no main view, yield a
            // null mainView and are filtered out rather than throwing.
            var currentTabPage = _documentManager.Documents
                .Select(item => new {item, mainView = (item?.Client as IViewPanel)?.GetMainView()})
                .Where(x => x.mainView != null && x.mainView.Document == document)
                .Select(x => x.item).FirstOrDefault();

            if (currentTabPage == null)
            {
                return;
            }

            // Trailing asterisks are stripped first so the mark is never doubled. For example, the
            // title "Scheme*" becomes "Scheme" when unmodified and "Scheme*" when modified.
            var currentTitle = document.Title.TrimEnd('*');
            var documentModifyMark = document.IsModified ? "*" : string.Empty;
            var newTitle = $"{currentTitle}{documentModifyMark}";

            if (!String.Equals(currentTabPage.Text, newTitle, StringComparison.CurrentCulture))
            {
                currentTabPage.Text = newTitle;
            }

            var newTooltip = document.GetTooltipDocument();

            // A null or empty tooltip leaves the tab's previous tooltip unchanged.
            if (!string.IsNullOrEmpty(newTooltip) && 
                !String.Equals(currentTabPage.TooltipText, newTooltip, StringComparison.CurrentCulture))
            {
                currentTabPage.TooltipText = newTooltip;
            }
        }

      #endregion
   }
}
