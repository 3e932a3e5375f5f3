using System.Windows.Forms;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources;
using ProgramRelayFBD.PresentationLayer.Presenters;
using ProgramRelayFBD.PresentationLayer.Views;

namespace ProgramRelayFBD.InfrastructureLayer.Details.OnlineResources;

internal sealed class ShowComponentManager : IShowComponentManager
{
    /// <summary>
    /// Shows the component manager as a dialog of the owner. Its log lists the log presenter's
    /// messages and stays hidden while there are none.
    /// </summary>
    public void Show(FormPresenter mainPresenter, ComponentManagerPresenter presenter, HidingOuputLogPresenter logPresenter, IWin32Window owner)
    {
        var logControl = new ListBox
        {
            DataSource = logPresenter.Messages,
            DisplayMember = nameof(HidingOuputLogPresenter.LogMessage.Text)
        };
        logControl.DataBindings.Add(nameof(Control.Visible), logPresenter, nameof(HidingOuputLogPresenter.LogVisible));

        using var form = new ComponentManagerForm(presenter, logControl);
        form.ShowDialog(owner);
    }
}
