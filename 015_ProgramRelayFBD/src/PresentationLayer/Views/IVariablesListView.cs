/*
 * Gives access to a view's two trees: a drag-and-drop tree for variables and a tree for
 * references.
 */
using Jalmenex.ExternalInterfaces;
using Nevron.UI.WinForm.Controls;
using Jalmenex.Vizualization;

namespace ProgramRelayFBD.PresentationLayer.Views
{
    public interface IVariablesListView
    {
        TreeViewDragDrop VariablesView { get; }
        NTreeView RefencesView { get; }
    }
}
