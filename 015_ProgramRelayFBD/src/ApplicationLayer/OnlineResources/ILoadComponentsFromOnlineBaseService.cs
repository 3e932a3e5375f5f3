/*
 * One asynchronous load that works through an online component manager presenter.
 */
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources;

public interface ILoadComponentsFromOnlineBaseService
{
    Task Load(IOnlineComponentManagerPresenter onlinePresenter);
}
