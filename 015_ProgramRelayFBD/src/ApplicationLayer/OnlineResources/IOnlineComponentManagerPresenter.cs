/*
 * Declares a presenter contract with five calls: loading online component info, adding a batch of
 * ComponentManagerOnlineEntity items, and adding or clearing success and error messages.
 */
using System.Collections.Generic;
using Jalmenex.General.OnlineDescriptions;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources
{
    public interface IOnlineComponentManagerPresenter
    {
        void LoadOnlineComponentsInfo();

        void AddComponents(IEnumerable<ComponentManagerOnlineEntity> components);

        void AddSuccessMessage(string message);

        void AddErrorMessage(string message);

        void ClearMessages();
    }
}
