/*
 * Extends Nevron's drag-drop target tool so that the dragged data picks an IDragDropElementService
 * strategy when a drag enters the view. The strategy decides whether enter and over are allowed
 * and performs the drop. The strategy chosen in ProcessDragEnter is kept in a field and reused by
 * ProcessDragOver and ProcessDragDrop, so enter must run first. After every drop attempt the field
 * goes back to the default service. When the document offers a HistoryManager, the drop runs
 * inside an "Insert Element" history transaction.
 */
using Nevron.Diagram.WinForm;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.MessageBox;
using Jalmenex.ExternalInterfaces.History;
using ProgramRelayFBD.Behaviors;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.Properties;
using System;
using System.Linq;
using System.Windows.Forms;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor;

public sealed class NMyDragDropTargetTool : NDragDropTargetTool
{
    /// <summary>
    /// Strategy for the current drag; it starts as the default service and is replaced on each drag
    /// enter.
    /// </summary>
    private IDragDropElementService _dragDropStrategy;

    public NMyDragDropTargetTool() : base()
    {
        _dragDropStrategy = DragDropDefaultService.Instance;
    }
    /// <summary>
    /// Checks run in order: a tree node whose Tag is a BaseVariableInfo wins over the library data
    /// format, and anything else falls back to the default service.
    /// </summary>
    private static IDragDropElementService SelectStrategy(IDataObject data)
    {
        if (data.GetData(typeof(NTreeNode)) is NLightUIObject nLightUIObject && nLightUIObject.Tag is BaseVariableInfo)
        {
            // One StoreVariableRebindService instance is shared by the drag-drop rebind service
            // and the reference service, so both work through the same ElementStoreService.
            var storeVariableRebindService = new StoreVariableRebindService(ElementStoreService.Instance);
            return new DragDropVariableReferenceService(VariableElementFactory.Instance, new StoreVariableDragDropRebindService(ElementStoreService.Instance, storeVariableRebindService), storeVariableRebindService);
        }

        if (data.GetFormats().Contains("Library Data Object"))
        {
            return new DragDropFromNevronLibraryService();
        }

        return DragDropDefaultService.Instance;
    }

    public override bool ProcessDragEnter(DragEventArgs e)
    {
        _dragDropStrategy = SelectStrategy(e.Data);
        var args = new CancelableEventArgs<DragEventArgs>(e);
        // The strategy can veto the drag. If it accepts and marks the args Handled, the base
        // Nevron handling is skipped; otherwise the base tool has the final say.
        return _dragDropStrategy.CanDropOnEnter(this, args) && (args.Handled || base.ProcessDragEnter(e));
    }

    public override bool ProcessDragOver(DragEventArgs e)
    {
        var args = new CancelableEventArgs<DragEventArgs>(e);
        return _dragDropStrategy.CanDropOnOver(this, args) && (args.Handled || base.ProcessDragOver(e));
    }

    public override bool ProcessDragDrop(DragEventArgs e)
    {
        var historyManager = (HistoryManager)Document.GetServiceOfType(typeof(HistoryManager));
        bool hasHistoryManager = historyManager is not null;
        try
        {
            if (hasHistoryManager)
            {
                // Groups everything the strategy inserts into one history entry named "Insert
                // Element".
                historyManager.StartTransaction(new GroupAction("Insert Element", Document));
            }
            _dragDropStrategy.Drop(this, e);
            EndMove(false);
            return true;
        }
        catch (InvalidOperationException exception)
        {
            if (hasHistoryManager)
            {
                historyManager.Rollback();
            }
            // The message of an expected failure is shown with the view as owner, and the method
            // then falls through to return false.
            MessageBoxEx.Show(exception.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, View);
        }
        catch (Exception)
        {
            MessageBoxEx.Show(Resources.DragDropVariableReferenceUnknownException, Resources.UnknownError, MessageBoxButtons.OK, JalmenexSystemImages.Error);
        }
        finally
        {
            if (hasHistoryManager)
            {
                historyManager.Commit();
            }
            // Resetting here means a later drag that skips ProcessDragEnter uses the default
            // service instead of a stale strategy.
            _dragDropStrategy = DragDropDefaultService.Instance;
        }

        return false;
    }
}
