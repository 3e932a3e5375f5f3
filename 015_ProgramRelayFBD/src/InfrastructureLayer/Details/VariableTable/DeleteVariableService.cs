using System.Linq;
using System.Windows.Forms;
using DomainTemplates;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using EIResources = Jalmenex.ExternalInterfaces.Properties.Resources;

namespace ProgramRelayFBD.InfrastructureLayer.Details.VariableTable;

/// <summary>
/// Удаляет выбранную в таблице переменную, если на неё не осталось ссылок.
/// </summary>
internal sealed class DeleteVariableService
{
    public void DeleteVariable(DrawingDocument document, IVariablesTablePage page,
        ApplicationLayer.VariablesTable.BaseVariablesController variablesController,
        IVariableReferenceService variableReferenceService,
        RemoteVariableModelRemovedEventHandler remoteVariableRemovedEventHandler)
    {
        var view = page.GetDataGrid();
        // A grid that selects cells has no selected rows: the row of its current cell is taken.
        var selectedRow = view.SelectedRows.Count > 0 ? view.SelectedRows[0] : view.CurrentRow;
        if (selectedRow?.DataBoundItem is not VariableInfoBaseDecorator decorator)
            return;

        // The index is taken before removal so the selection can move to a neighbouring row.
        int selectedIndex = view.Rows.IndexOf(selectedRow);
        var variableInfo = decorator.InfoVariable;
        // The user sees what still uses the variable; it is removed only when nothing does.
        if (variableInfo.GetReferences().Any())
        {
            variableReferenceService.Show(variableInfo, EIResources.ShouldRemoveAllReferences, page as IWin32Window);
            if (variableInfo.GetReferences().Any())
                return;
        }

        // Removing a variable of a remote device also drops the reference of its command variable.
        using (DomainEvents.RegisterHandler<RemoteVariableModelRemovedEvent>(remoteVariableRemovedEventHandler.Handle))
        {
            variablesController.RemoveVariable(variableInfo);
        }

        document.IsModified = true;
        // An edit open in the row's cells is dropped with the row.
        view.CancelEdit();
        ((BindingSource)view.DataSource).Remove(decorator);
        if (selectedIndex >= view.RowCount)
            selectedIndex = view.RowCount - 1;
        if (selectedIndex >= 0)
            view.Rows[selectedIndex].Selected = true;
    }
}
