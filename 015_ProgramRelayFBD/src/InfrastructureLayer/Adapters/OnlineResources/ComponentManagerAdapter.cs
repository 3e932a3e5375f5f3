/*
 * Wraps a component-manager dialog call behind IComponentManagerAdapter. The form presenter,
 * component-manager presenter, log presenter and owner window are captured once, then handed to
 * the IShowComponentManager service whenever the view is requested.
 */
using System.Windows.Forms;
using ProgramRelayFBD.ApplicationLayer.OnlineResources;
using ProgramRelayFBD.PresentationLayer.Presenters;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources
{
    internal class ComponentManagerAdapter : IComponentManagerAdapter
    {
        private readonly IShowComponentManager _showComponentManager;
        private readonly FormPresenter _formPresenter;
        private readonly ComponentManagerPresenter _componentManagerPresenter;
        private readonly HidingOuputLogPresenter _logPresenter;
        private readonly IWin32Window _ownerWindow;

        /// <summary>
        /// Stores the collaborators unchanged; nothing is validated here, so a null argument
        /// surfaces only when ShowView forwards it.
        /// </summary>
        public ComponentManagerAdapter(IShowComponentManager showComponentManager, FormPresenter formPresenter,
            ComponentManagerPresenter componentManagerPresenter, HidingOuputLogPresenter logPresenter, IWin32Window ownerWindow)
        {
            _showComponentManager = showComponentManager;
            _formPresenter = formPresenter;
            _componentManagerPresenter = componentManagerPresenter;
            _logPresenter = logPresenter;
            _ownerWindow = ownerWindow;
        }

        /// <summary>
        /// Each call forwards the same stored instances, so repeated calls reuse the same
        /// presenters rather than creating new ones.
        /// </summary>
        public void ShowView()
        {
            _showComponentManager.Show(_formPresenter, _componentManagerPresenter, _logPresenter, _ownerWindow);
        }
    }
}
