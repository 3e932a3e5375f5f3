/*
 * Shows and hides the execution-order overlay of a document. Show takes the checked sub-command of
 * the order command as a GroupOrder, pauses the document's ModifiedService, draws the overlay
 * while keeping IsModified, and disables copy/paste on the main view. Hide removes the overlay
 * from the given layer, restores IsModified, resumes the ModifiedService, requests a program
 * update, refreshes the document title and re-enables copy/paste. Tracking paused by Show is
 * resumed only in Hide, so the two calls are meant to be paired.
 */
using Nevron.Diagram;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer.Services;
using System;
using System.Linq;
using static Jalmenex.ExternalInterfaces.ExtensionNevronMethods;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    public sealed class ShowOrderExecutionService
    {
        public void Show(DrawingDocument activeDocument, NCommand orderCommand)
        {
            if (activeDocument is null)
            {
                throw new ArgumentNullException(nameof(activeDocument));
            }

            // The ID of the first checked sub-command is converted to GroupOrder. When none is
            // checked, DefaultIfEmpty yields None and the method throws
            // OrderExecutionNotSelectedException.
            GroupOrder groupOrder = orderCommand.Commands.OfType<NCommand>()
                .Where(item => item.Checked)
                .Select(item => (GroupOrder)Enum.ToObject(typeof(GroupOrder), item.Properties.ID))
                .DefaultIfEmpty(GroupOrder.None)
                .First();

            if (groupOrder == GroupOrder.None)
            {
                throw new OrderExecutionNotSelectedException(Resources.String328);
            }

            activeDocument.GetServiceOfType(typeof(ModifiedService))
                .Pause();

            // IsModified is saved and restored around drawing the overlay, so showing the
            // execution order does not mark the document as changed.
            var currentIsModified = activeDocument.IsModified;

            activeDocument.ShowOrderExecution(groupOrder);

            activeDocument.IsModified = currentIsModified;

            (activeDocument.GetMainView() as DrawingView)?.DisableCopyPasteTool();
        }

        public void Hide(DrawingDocument activeDocument, NLayer layer, IUpdateUserProgramService updateUserProgram,
                         IMainPresenter mainPresenter)
        {
            if (activeDocument is null)
            {
                throw new ArgumentNullException(nameof(activeDocument));
            }

            // The overlay is removed before change tracking resumes, so removing it is not counted
            // as an edit; IsModified is restored as in Show.
            var currentIsModified = activeDocument.IsModified;

            activeDocument.HideOrderExecution(layer);

            activeDocument.IsModified = currentIsModified;

            (activeDocument.GetServiceOfType(typeof(ModifiedService)) ?? throw new InvalidOperationException())
                .Resume();

            // Hiding always requests a program update, whether or not anything was edited while
            // the overlay was visible.
            updateUserProgram.SetNeedUpdateProgram();

            mainPresenter.UpdateTitleDocument(activeDocument);

            (activeDocument.GetMainView() as DrawingView)?.EnableCopyPasteTool();
        }
    }
}
