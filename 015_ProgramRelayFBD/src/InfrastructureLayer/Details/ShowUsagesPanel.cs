/*
 * Points the usages dock panel of the main view at a given presenter. If a panel registered under
 * the key "Usages" exists, its one usages view gets the new presenter and the panel is brought
 * forward according to its dock state. Otherwise a hidden panel with that key is created, filled
 * with a new view, and shown as auto-hide at the bottom.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Details
{
    using Nevron.UI.WinForm.Docking;
    using ProgramRelayFBD.InfrastructureLayer.Adapters.UsagesPanel;
    using ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Views;
    using System;
    using System.Linq;
    using System.Windows.Forms;

    /// <summary>
    /// Определяет <see cref="IShowUsagesPanel"/>.
    /// </summary>
    public sealed class ShowUsagesPanel : IShowUsagesPanel
    {
        /// <inheritdoc/>
        public void Show(IUsagesPanelPresenter usagePanelPresenter, IFormView mainView)
        {
            var usagesDockPanel = mainView.DockManager.GetPanelByKey("Usages");
            if (usagesDockPanel is not null)
            {
                // SingleOrDefault throws when the panel holds more than one usages view, and the
                // ?? throw covers a panel that holds none.
                UsagesPanelView usagesPanelView = usagesDockPanel.Controls.OfType<UsagesPanelView>().SingleOrDefault()
                    ?? throw new InvalidOperationException();
                usagesPanelView.Presenter = usagePanelPresenter;
                // A docked panel is activated and an auto-hidden one is shown at the bottom. For
                // any other dock state, only the presenter is swapped.
                switch (usagesDockPanel.DockState)
                {
                    case DockState.Docked:
                        usagesDockPanel.Activate();
                        break;
                    case DockState.AutoHide:
                        mainView.Presenter.MainFrameFacade.ShowDockPanelAsAutoHide(usagesDockPanel, DockStyle.Bottom);
                        break;
                }
            }
            else
            {
                var newUsagesDockPanel = new NDockingPanel()
                {
                    Key = "Usages",
                    Visible = false,
                };
                var usagesPanelView = new UsagesPanelView()
                {
                    Presenter = usagePanelPresenter,
                    Dock = DockStyle.Fill,
                };
                // Registered under its key, the panel is found again by the next search.
                mainView.DockManager.RegisterDockPanel(newUsagesDockPanel);
                mainView.Presenter.MainFrameFacade.SetContent(newUsagesDockPanel, usagesPanelView);
                mainView.Presenter.MainFrameFacade.ShowDockPanelAsAutoHide(newUsagesDockPanel, DockStyle.Bottom);
            }
        }
    }
}
