/*
 * A modal dialog that shows a macro library in a browser control and leaves the single chosen
 * master on the presenter rather than on the form. The constructor lays out the browser and an
 * OK/Cancel strip, asks the presenter to open a library group into the browser, and then listens
 * to that group's selection. Each selection change rewrites the presenter's SelectedComponent and
 * enables OK only when it is not null.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.InfrastructureLayer.Adapters;

namespace ProgramRelayFBD.PresentationLayer.Views
{
    /// <summary>
    /// Окно выбора макроса из библиотеки: выбранный макрос передаётся представителю, OK доступна,
    /// когда макрос выбран.
    /// </summary>
    public class MacroSelectionForm : NForm
    {
        private readonly MacroSelectionPresenter _presenter;
        private readonly NLibraryBrowser _browser = new NLibraryBrowser { Dock = DockStyle.Fill };
        /// <summary>
        /// OK starts disabled and carries DialogResult.OK, so a click closes the dialog with OK
        /// only after the selection handler has enabled it.
        /// </summary>
        private readonly Button _ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Right, Enabled = false };
        private readonly Button _cancel = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };

        public MacroSelectionForm(MacroSelectionPresenter presenter)
        {
            _presenter = presenter ?? throw new ArgumentNullException(nameof(presenter));
            Text = "Выбор макроса";
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            Width = 400;
            Height = 450;
            var buttons = new Panel { Dock = DockStyle.Bottom, Height = 28 };
            buttons.Controls.Add(_ok);
            buttons.Controls.Add(_cancel);
            // The browser is added before the button panel, so it docks last and fills only the
            // space the bottom panel leaves.
            Controls.Add(_browser);
            Controls.Add(buttons);
            AcceptButton = _ok;
            CancelButton = _cancel;

            var group = _presenter.OpenLibraryGroup(typeof(LibraryDocumentBase), _browser);
            // Single selection mode leaves at most one selected node, which is the one
            // FirstOrDefault picks up below.
            group.View.Selection.Mode = DiagramSelectionMode.Single;
            group.View.Selection.SelectionChanged += (_, _) =>
            {
                // Nodes that are not NMaster are skipped, so an empty selection or a non-master
                // node gives null and disables OK.
                _presenter.SelectedComponent = group.View.Selection.Nodes.OfType<NMaster>().FirstOrDefault();
                _ok.Enabled = _presenter.SelectedComponent != null;
            };
        }
    }
}
