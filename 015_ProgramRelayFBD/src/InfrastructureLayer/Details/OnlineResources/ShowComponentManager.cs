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
        var logControl = new ListBox();
        logControl.DataBindings.Add(nameof(Control.Visible), logPresenter, nameof(HidingOuputLogPresenter.LogVisible));
        // Mono's bindings do not follow PropertyChanged, so the list's visibility is read at each change of the log.
        logPresenter.PropertyChanged += (_, _) => logControl.DataBindings[0].ReadValue();

        using var form = new ComponentManagerForm(presenter, logControl);
        // Under Mono a list follows its source only when given it in its window.
        logControl.DataSource = logPresenter.Messages;
        logControl.DisplayMember = nameof(HidingOuputLogPresenter.LogMessage.Text);
        form.ShowDialog(owner);
    }
}
