/*
 * Builds context-menu commands for a variable: one opens the references list for a given
 * descriptor, and the other deletes the variable selected in a page's grid. Each command captures
 * its arguments in its click handler, so it acts on the objects it was created with. A variable is
 * deleted only when it has no references left after they have been shown.
 */
using System.Linq;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.Properties;
using EIResources = Jalmenex.ExternalInterfaces.Properties.Resources;

namespace ProgramRelayFBD
{
    sealed class ManagerVariablesContextCommandFactory
    {
        internal static NCommand GetVariableReferencesCommand(Jalmenex.ProgrammableRelay.IVariableDescriptor variableDescriptor,
            IWin32Window owner,
            IVariableReferenceService variableReferenceService)
        {
            NCommand variableReferencesCommand = new NCommand(new NCommandProperties
            {
                Text = Resources.ShowVariableRefs
            });

            variableReferencesCommand.Properties.ImageInfo.Image = Resources.Reference_16;

            variableReferencesCommand.Click += (o, args) => variableReferenceService
                .ShowVariableReferencesView(variableDescriptor, Resources.VariableRefsListText, owner);

            return variableReferencesCommand;
        }

        internal static NCommand GetDeleteCommand(DrawingDocument document, IVariablesTablePage page,
            BaseVariablesController variablesController, IVariableReferenceService variableReferenceService)
        {
            NCommand deleteCommand = new NCommand(new NCommandProperties
            {
                Text = Resources.String637
            });

            deleteCommand.Properties.ImageInfo.Image = EIResources.Delete_16;
            deleteCommand.Click += (o, args) =>
            {
                DataGridView view = page.GetDataGrid();

                var selectedRows = view.SelectedRows;
                if (selectedRows.Count == 0)
                    return;

                // The index is taken before removal so that the selection can move to a
                // neighbouring row afterwards.
                int selectedIndex = view.Rows.IndexOf(selectedRows[0]);
                var selectedInfoVariable = ((VariableInfoBaseDecorator) selectedRows[0].DataBoundItem).InfoVariable;
                // The owner is null when the page is not an IWin32Window.
                variableReferenceService.ShowVariableReferencesView(selectedInfoVariable,
                    EIResources.ShouldRemoveAllReferences, page as IWin32Window);

                // References are checked after the view is shown, and if any remain, the variable,
                // the row and the modified flag are all left unchanged.
                if (selectedInfoVariable.GetReferences().Any())
                    return;

                variablesController.RemoveVariable(selectedInfoVariable);

                document.IsModified = true;
                view.Rows.RemoveAt(selectedIndex);
                int rowCount = view.RowCount;
                // With 5 rows and index 4 deleted, 4 rows remain and row 3 is selected; deleting
                // the only row leaves rowCount 0, so nothing is selected.
                if (selectedIndex >= rowCount)
                    selectedIndex = rowCount - 1;
                if (rowCount > 0)
                    view.Rows[selectedIndex].Selected = true;
            };
            return deleteCommand;
        }
    }
}
