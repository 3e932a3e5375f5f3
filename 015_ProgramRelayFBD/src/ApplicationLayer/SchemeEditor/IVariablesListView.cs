/*
 * Exposes a drag-and-drop variables tree, a Nevron references tree, and a call that returns the
 * selected variable nodes as a List of NTreeNode.
 */
using System.Collections.Generic;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.Vizualization;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    public interface IVariablesListView
    {
        TreeViewDragDrop VariablesView { get; }

        NTreeView RefencesView { get; }

        List<NTreeNode> GetSelectedVariableNodes();
    }
}
