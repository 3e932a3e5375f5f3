/*
 * A single parameterless call that shows a view.
 */
namespace ProgramRelayFBD.ApplicationLayer.OnlineResources;

public interface IComponentManagerAdapter
{
    void ShowView();
}
