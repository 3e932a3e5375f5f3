/*
 * View exposing two tree controls: one for the variables list, which supports drag and drop, and
 * one for references.
 */
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.Vizualization;

namespace ProgramRelayFBD.PresentationLayer.Presenters
{
    public interface IVariablesListView
    {
        #region Properties

        TreeViewDragDrop VariablesView { get; }

        NTreeView RefencesView { get; }

        #endregion
    }
}
