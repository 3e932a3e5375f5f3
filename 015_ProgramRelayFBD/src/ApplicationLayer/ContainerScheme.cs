/*
 * Hosts one scheme tab: a split container whose left panel always shows the first view and whose
 * right panel shows the second view, if one was given, only after ShowDuplicateView opens it. Each
 * shown view gets its own toolbar with a scale combo that rescales only that view. The container
 * owns the watch panel synchronizer and disposes it with itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces;
using Jalmenex.General.Interfaces;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.ApplicationLayer.Simulation;

namespace ProgramRelayFBD.ApplicationLayer
{
    /// <summary>
    /// Container of a scheme's tab: its views of the document, the main one and the duplicate one
    /// beside it, each under a tool bar with the scale of the view.
    /// </summary>
    public partial class ContainerScheme : UserControl, IViewPanel
    {
        /// <summary>
        /// Combo items are built from this array in the same order, so the selected combo index is
        /// also the index here; the default 100% is index 3.
        /// </summary>
        private static readonly int[] ScalePercents = { 25, 50, 75, 100, 150, 200, 300 };

        /// <summary>
        /// The first view is the main one and the second the duplicate; any further views are only
        /// returned by GetAllViews.
        /// </summary>
        private readonly List<DrawingView> _views;
        private readonly IDisposable _watchPanelSynchronizer;
        private readonly SplitContainer _splitContainer;

        internal ContainerScheme(IEnumerable<DrawingView> views, IFormView mainForm, DebuggingSettingsViewModel simulatorSettings,
            BaseWatchPanelSynchronizer watchPanelSynchronizer)
        {
            _views = views.ToList();
            if (_views.Count == 0)
                throw new ArgumentException(nameof(views));
            _watchPanelSynchronizer = watchPanelSynchronizer;

            Dock = DockStyle.Fill;
            // Panel2 starts collapsed, so the duplicate view stays hidden until ShowDuplicateView
            // opens it.
            _splitContainer = new SplitContainer { Dock = DockStyle.Fill, Panel2Collapsed = true };
            MainToolbar = AddView(_splitContainer.Panel1, _views[0]);
            // With a single view DuplicateToolbar stays null, and ShowDuplicateView then keeps
            // Panel2 collapsed.
            if (_views.Count > 1)
                DuplicateToolbar = AddView(_splitContainer.Panel2, _views[1]);
            Controls.Add(_splitContainer);
        }

        public NDockingToolbar MainToolbar { get; }

        public NDockingToolbar DuplicateToolbar { get; }

        /// <summary>
        /// False keeps the duplicate view hidden.
        /// </summary>
        public bool CanShowDuplicateView { get; set; } = true;

        /// <summary>
        /// Width of the duplicate view, 0 while it is hidden.
        /// </summary>
        public int DuplicateViewWidth => _splitContainer.Panel2Collapsed ? 0 : _splitContainer.Panel2.Width;

        /// <summary>
        /// Shows the duplicate view at the given width; a width of 0 hides it.
        /// </summary>
        public void ShowDuplicateView(int width)
        {
            if (!CanShowDuplicateView || DuplicateToolbar == null || width <= 0)
            {
                _splitContainer.Panel2Collapsed = true;
                return;
            }

            _splitContainer.Panel2Collapsed = false;
            // The splitter is placed so Panel2 gets the requested width, e.g. Width 800, width
            // 200, SplitterWidth 4 gives distance 596; a width too large is clamped at
            // Panel1MinSize, so DuplicateViewWidth can differ from the request.
            _splitContainer.SplitterDistance = Math.Max(_splitContainer.Panel1MinSize, Width - width - _splitContainer.SplitterWidth);
        }

        public IDocumentContainer GetMainView() => _views[0];

        public IEnumerable<IDocumentContainer> GetAllViews() => _views;

        protected override void Dispose(bool disposing)
        {
            // The synchronizer may be null and is disposed only on an explicit Dispose, not from
            // the finalizer path.
            if (disposing)
                _watchPanelSynchronizer?.Dispose();
            base.Dispose(disposing);
        }

        private static NDockingToolbar AddView(Control panel, DrawingView view)
        {
            var scale = new NComboBoxCommand { Editable = false, PrefferedWidth = 70 };
            scale.Items.AddRange(ScalePercents.Select(item => (object)(item + "%")).ToArray());
            scale.HostedComboBox.SelectedIndex = Array.IndexOf(ScalePercents, 100);
            scale.HostedComboBox.SelectedIndexChanged += (_, _) =>
            {
                // An index of -1, meaning nothing is selected, falls back to index 0 (25%); index
                // 4 gives 150, so both scales become 1.5.
                var percent = ScalePercents[Math.Max(0, scale.HostedComboBox.SelectedIndex)];
                view.ScaleX = view.ScaleY = percent / 100f;
                // Invalidate repaints the view at its new scale.
                view.Invalidate();
            };

            var toolbar = new NDockingToolbar();
            toolbar.Commands.Add(scale);
            view.Dock = DockStyle.Fill;
            panel.Controls.Add(view);
            panel.Controls.Add(toolbar);
            return toolbar;
        }
    }
}
