/*
 * Shows the component manager over an owner, given the main presenter, its own presenter and a log
 * presenter.
 */
using ProgramRelayFBD.PresentationLayer.Presenters;
using System.Windows.Forms;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources;

public interface IShowComponentManager
{
    public void Show(FormPresenter mainPresenter, ComponentManagerPresenter presenter, HidingOuputLogPresenter logPresenter, IWin32Window owner);
}
