/*
 * Wraps a dock manager and four docking panels (library, property, variables and watch) so callers
 * can dock, show, hide, remove and reset panels through one object. The constructor docks the
 * variables panel on the left in auto-hide mode. It also gives all four panels floating sizes and
 * float handlers. Most layout changes run between SuspendPainting and ResumePainting(true), so the
 * intermediate layout is not painted. ResetDockLayout rebuilds the default arrangement: the
 * document area, a right column with the library above the properties, and the variables panel on
 * the left.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Nevron.UI.WinForm.Docking;
using Jalmenex.ExternalInterfaces;
using DockStyle = System.Windows.Forms.DockStyle;

namespace ProgramRelayFBD.DomainLayer.Helper
{
    internal sealed class MainFrameFacade : IMainFrameFacade
    {
        private readonly NDockManager _dockManager;
        private readonly NDockingPanel _panelLibrary;
        private readonly NDockingPanel _panelProperty;
        private readonly NDockingPanel _variablesPanel;
        private readonly NDockingPanel _watchPanel;

        public MainFrameFacade(
            NDockManager dockManager,
            NDockingPanel panelLibrary,
            NDockingPanel panelProperty,
            NDockingPanel variablesPanel,
            NDockingPanel watchPanel)
        {
            _dockManager = dockManager;
            _panelLibrary = panelLibrary;
            _panelProperty = panelProperty;
            _variablesPanel = variablesPanel;
            _watchPanel = watchPanel;

            // preparation of panels
            this.AddDockPanel(_variablesPanel, DockStyle.Left);
            _variablesPanel.AutoHide(AutoHideLocation.Left);
            // This must run after the fields are assigned, because it subscribes to events on all
            // four panels.
            SetPanelsFloatingBehavior();
        }

        private void SetPanelsFloatingBehavior()
        {
            // The library, property and variables panels float tall (260x440) and the watch panel
            // floats wide (440x260). DockingPanelOnAfterFloat applies these sizes.
            var defaultSize = new Size(260, 440);
            _panelLibrary.FloatingSize = defaultSize;
            _panelProperty.FloatingSize = defaultSize;
            _variablesPanel.FloatingSize = defaultSize;
            _watchPanel.FloatingSize = new Size(440, 260);

            _panelLibrary.BeforeFloat += DockingPanelOnBeforeFloat;
            _panelProperty.BeforeFloat += DockingPanelOnBeforeFloat;
            _variablesPanel.BeforeFloat += DockingPanelOnBeforeFloat;
            _watchPanel.BeforeFloat += DockingPanelOnBeforeFloat;

            _panelLibrary.AfterFloat += DockingPanelOnAfterFloat;
            _panelProperty.AfterFloat += DockingPanelOnAfterFloat;
            _variablesPanel.AfterFloat += DockingPanelOnAfterFloat;
            _watchPanel.AfterFloat += DockingPanelOnAfterFloat;
        }

        /// <summary>
        /// Handles a panel nested inside another docking panel whose docked state was saved. It
        /// cancels the default float, floats the panel itself and places the new window at the
        /// parent's drag origin.
        /// </summary>
        private static void DockingPanelOnBeforeFloat(object sender, PanelCancelEventArgs e)
        {
            if (!(sender is NDockingPanel panel))
                return;

            // Each condition guards a dereference below: the parent is read as a docking panel,
            // and the top-level control is moved.
            if (!(panel.Parent is NDockingPanel parentDockingPanel)
                || !parentDockingPanel.DockedState.StateSaved
                || panel.TopLevelControl is null)
            {
                return;
            }

            // The flag is cleared before Float is called. If Float raises BeforeFloat again, the
            // re-entrant call takes the early return instead of repeating this branch.
            parentDockingPanel.DockedState.StateSaved = false;
            e.Cancel = true;
            panel.Float();
            // The floating window's top-left corner is placed at the X and Y of the parent's drag
            // bounds.
            panel.TopLevelControl!.Location = new Point(
                parentDockingPanel.DragInfo.DragBounds.X,
                parentDockingPanel.DragInfo.DragBounds.Y);
        }

        private static void DockingPanelOnAfterFloat(object? sender, PanelEventArgs e)
        {
            if (!(sender is NDockingPanel panel) || panel.TopLevelControl is null)
                return;

            // After every float the window is resized to the panel's FloatingSize. For example,
            // the watch panel opens at 440x260.
            panel.TopLevelControl.Size = panel.FloatingSize;
        }

        /// <summary>
        /// Docks the panel on the given edge of the root zone, then collapses it to auto-hide on
        /// the matching side. Only Left, Right and Bottom are mapped. Any other style throws
        /// NotSupportedException after PerformDock has already run.
        /// </summary>
        public void AddDockPanel(INDockingPanel panel, DockStyle dockStyle)
        {
            _dockManager.SuspendPainting();
            panel.PerformDock(_dockManager.RootContainer.RootZone, dockStyle);
            panel.AutoHide(FromDockStyle(dockStyle));
            _dockManager.ResumePainting(true);
        }

        public void ShowDockPanel(INDockingPanel panel, DockStyle style = DockStyle.Bottom)
        {
            // Display is tried first. Only a panel that is still not visible afterwards is docked
            // into the document view host, at the Bottom by default.
            panel.Display();
            if (!panel.Visible)
                panel.PerformDock(_dockManager.DocumentManager.DocumentViewHost, style);
        }

        /// <summary>
        /// The style only affects PerformDock. The auto-hide edge is always Bottom. Activate runs
        /// after painting has resumed.
        /// </summary>
        public void ShowDockPanelAsAutoHide(INDockingPanel panel, DockStyle style = DockStyle.Bottom)
        {
            _dockManager.SuspendPainting();
            panel.PerformDock(_dockManager.DocumentManager.DocumentViewHost, style);
            panel.AutoHide(AutoHideLocation.Bottom);
            _dockManager.ResumePainting(true);
            panel.Activate();
        }

        /// <summary>
        /// Disposes every existing child before adding the control, so the panel holds only the new
        /// content. If the control passed in is already a child, it is disposed before it is
        /// re-added.
        /// </summary>
        public void SetContent(NDockingPanel panel, Control control)
        {
            ClearControlCollectionDockingPanel(panel);
            panel.Controls.Add(control);
        }

        /// <summary>
        /// Unlike UnregisterDockPanel, this neither disposes nor unregisters the panel.
        /// </summary>
        public void HideDockPanel(INDockingPanel panel)
        {
            _dockManager.SuspendPainting();
            panel.Close();
            _dockManager.ResumePainting(true);
        }

        /// <summary>
        /// Closes and disposes the panel before removing it from the manager, so the panel must not
        /// be used after this call.
        /// </summary>
        public void UnregisterDockPanel(INDockingPanel panel)
        {
            _dockManager.SuspendPainting();
            panel.Close();
            panel.Dispose();
            _dockManager.UnregisterDockPanel(panel);
            _dockManager.ResumePainting(true);
        }

        public void ResetDockLayout()
        {
            _dockManager.SuspendPainting();
            _dockManager.ResetLayout();

            INDockZone definedZone = _dockManager.RootContainer.RootZone;

            // The Index values order the siblings: the document view host comes first, then the
            // 266-wide right column.
            var mainZone = new NDockZone(Orientation.Horizontal) { Index = 0 };
            var rightColumnZone = new NDockZone(Orientation.Vertical) { SizeInfo = { PrefferedSize = new Size(266, 200) }, Index = 1 };

            // The library host (preferred height 229) is stacked above the properties host
            // (preferred height 214) inside the vertical right column.
            var libraryHost = new NDockingPanelHost(Orientation.Horizontal)
            {
                SizeInfo = { PrefferedSize = new Size(266, 229) },
                Index = 0,
            };
            var propertiesHost = new NDockingPanelHost(Orientation.Horizontal)
            {
                SizeInfo = { PrefferedSize = new Size(266, 214) },
                Index = 1
            };

            mainZone.AddChild(_dockManager.DocumentManager.DocumentViewHost);
            mainZone.AddChild(rightColumnZone);

            rightColumnZone.AddChild(libraryHost);
            rightColumnZone.AddChild(propertiesHost);

            libraryHost.AddChild(_panelLibrary);
            propertiesHost.AddChild(_panelProperty);

            definedZone.AddChild(mainZone);

            // Horizontal orientation places mainZone's children side by side with the left-docked
            // variables panel.
            definedZone.Orientation = Orientation.Horizontal;

            // The variables panel is docked only after the zone tree has been attached to the root
            // zone, so it sits on the root's left edge beside mainZone.
            _variablesPanel.PerformDock(_dockManager.RootContainer.RootZone, DockStyle.Left);
            _dockManager.ResumePainting(true);
        }

        public void ClearControlCollectionDockingPanel(NDockingPanel dockingPanel)
        {
            // The children are copied with ToList first. Disposing a WinForms control removes it
            // from its parent's Controls collection, which would change the collection during
            // enumeration.
            foreach (var dockZoneControl in dockingPanel.Controls.Cast<Control>().ToList())
            {
                dockZoneControl.Dispose();
            }
            dockingPanel.Controls.Clear();
        }

        /// <summary>
        /// Maps a dock edge to the auto-hide edge of the same name. Top, Fill and None throw.
        /// </summary>
        private static AutoHideLocation FromDockStyle(DockStyle dockStyle)
        {
            switch (dockStyle)
            {
                case DockStyle.Left:
                    return AutoHideLocation.Left;

                case DockStyle.Right:
                    return AutoHideLocation.Right;

                case DockStyle.Bottom:
                    return AutoHideLocation.Bottom;

                default:
                    throw new NotSupportedException();
            }
        }
    }
}
