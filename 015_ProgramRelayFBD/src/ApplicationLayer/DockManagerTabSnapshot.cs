/*
 * Holds the document tabs, the active tab and the project scheme view state taken from a dock
 * manager, and puts them back on a form. RestoreTabs shows each saved tab in order and reactivates
 * the saved active tab. RestoreDuplicateView separately reapplies the duplicate view flag and
 * width to the project's container scheme.
 */
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.DomainLayer.Project;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.ApplicationLayer
{
    public sealed class DockManagerTabSnapshot
    {
        private readonly List<NUIDocument> _tabs;

        private readonly NUIDocument _activeTab;

        private readonly ContainerSchemeSnapshot _projectTabClientSnapshot;

        public DockManagerTabSnapshot(IEnumerable<NUIDocument> tabs, NUIDocument activeTab, ContainerSchemeSnapshot projectTabClientSnapshot)
        {
            _activeTab = activeTab;
            _projectTabClientSnapshot = projectTabClientSnapshot;
            // The tabs are copied into a list here, so later changes to the source sequence do not
            // change what is restored.
            _tabs = tabs.ToList();
        }

        public void RestoreTabs(IFormView form)
        {
            foreach (var tab in _tabs)
            {
                form.Presenter.ShowDocumentTab(tab);
            }
            if (form.DockManager!.DocumentManager.ActiveDocument != _activeTab)
            {
                form.DockManager.DocumentManager.ActiveDocument = _activeTab;
            }
        }

        public void RestoreDuplicateView(IFormView form)
        {
            // Only the first panel whose main view holds a project document is used, and only if
            // it is a ContainerScheme; otherwise nothing is restored.
            if ((form.DockManager.DocumentManager.Documents.Select(item => item.Client).OfType<IViewPanel>().FirstOrDefault(
                    item => ProjectDocumentTypeSpecification.Instance.IsSatisfied(item.GetMainView()?.Document.GetType())
                )) is ContainerScheme contScheme)
            {
                contScheme.CanShowDuplicateView = _projectTabClientSnapshot.CanShowDuplcateView;
                contScheme.ShowDuplicateView(_projectTabClientSnapshot.DuplicateViewWidth);
            }
        }
    }
}
