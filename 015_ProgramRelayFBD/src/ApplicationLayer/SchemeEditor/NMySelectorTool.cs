/*
 * Selector tool that adjusts connector protection after drill-down selection and trims mixed
 * selections after click or region selection. The connectors kept from the previous drill-down get
 * one protection mask back, and a new selection made only of routable connectors gets a narrower
 * mask. After a click or region select, inputs, outputs and routable connectors are dropped from
 * the selection when other nodes are selected with them, except connectors internal to the
 * selection.
 */
using System.Linq;
using Nevron.Diagram;
using Nevron.Diagram.Batches;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Nevron.Filters;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    public sealed class NMySelectorTool : NSelectorTool
    {
        /// <summary>
        /// Keeps the nodes of the last drill-down so that their connectors can be changed again at
        /// the next drill-down.
        /// </summary>
        private readonly NNodeList selectedNodes = new NNodeList();

        /// <summary>
        /// Метод изменения свойства соединений
        /// </summary>
        private void ChangeProtection(NNodeList list, NAbilities abilities)
        {
            // If the batch reports that protection cannot be changed, the method returns and the
            // nodes stay as they were.
            var batchAction = new NBatchAction(Document, list);

            if (!batchAction.CanChangeProtection())
                return;

            batchAction.ChangeProtection(abilities, true);
        }

        protected override void DrillDownSelect()
        {
            base.DrillDownSelect();

            var modifiedService = (ModifiedService)Document.GetServiceOfType(typeof(ModifiedService));

            // This check runs after base.DrillDownSelect, so the selection has already changed
            // when it throws.
            if (modifiedService == null)
                throw new System.ArgumentNullException(nameof(modifiedService));

            if (selectedNodes.Count > 0)
            {
                var connectors = selectedNodes.Filter(new NInstanceOfTypeFilter(typeof(NRoutableConnector)));

                // Connectors from the previous drill-down receive StartPoint, EndPoint and Delete,
                // inside ModifiedService.Pause; the stored list is then cleared.
                if (connectors.Count > 0)
                    modifiedService.Pause(() =>
                        ChangeProtection(connectors, new NAbilities(AbilitiesMask.ChangeStartPoint | AbilitiesMask.ChangeEndPoint | AbilitiesMask.Delete)));

                selectedNodes.Clear();
            }

            NSelection sel = View.Selection;

            if (sel.NodesCount > 0)
            {
                selectedNodes.AddRange(sel.Nodes);

                NNodeList connectors = selectedNodes.Filter(new NInstanceOfTypeFilter(typeof(NRoutableConnector)));

                // The narrower mask, without Delete, is applied only when every selected node is a
                // routable connector.
                if (connectors.Count == selectedNodes.Count)
                    modifiedService.Pause(() =>
                        ChangeProtection(connectors, new NAbilities(AbilitiesMask.ChangeStartPoint | AbilitiesMask.ChangeEndPoint)));

                // Re-selects the stored nodes as the current selection.
                sel.SingleSelect(selectedNodes);
            }
        }

        protected override void ClickSelect()
        {
            base.ClickSelect();
            DeselectElements();
        }

        protected override void RegionSelect()
        {
            base.RegionSelect();
            DeselectElements();
        }

        /// <summary>
        /// Example: a block with an input selected beside it. The input is deselected, while a
        /// connector linking two selected nodes stays selected.
        /// </summary>
        private void DeselectElements()
        {
            var isNodeNotSelected = false;
            var selectedVars = new NNodeList();
            var currentView = View as DrawingView;

            foreach (INNode node in View.Selection.Nodes)
            {
                if (node is BaseElementInput || node is BaseElementOutput || node is NRoutableConnector)
                    selectedVars.Add(node);
                else
                    isNodeNotSelected = true;
            }

            // Internal connectors are removed from the list so that they remain selected with
            // their elements.
            if (currentView != null)
                foreach (INNode connector in currentView.Selection.Nodes.GetInternalConnectors())
                    selectedVars.Remove(connector);

            // Deselects only when at least one other kind of node is selected; a selection made
            // only of inputs, outputs and connectors is left intact.
            if (selectedVars.Count > 0 & isNodeNotSelected)
                View.Selection.Deselect(selectedVars);
        }
    }
}
