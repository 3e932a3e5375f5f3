/*
 * Shows the variables manager form modally, either to browse variables or to pick one. Both paths
 * size the form from the saved view settings. After the dialog closes, even on an exception, they
 * write back the form's width, height and each page's current config.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ProjectSession;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.PresentationLayer;

namespace ProgramRelayFBD.InfrastructureLayer
{
    public sealed class ShowVariablesManager : IShowVariablesManager
    {
        public void Show(ManagerVariablesPresenter presenter, IVariableReferenceService variableReferenceService, ConfigVariablesViewModel configVariablesViewModel, IWin32Window owner)
        {
            // The using block disposes the form only after the finally block has read its size and
            // the page configs.
            using (var variablesManagerForm = new VariablesManagerForm(presenter, variableReferenceService, configVariablesViewModel.ViewWidth, configVariablesViewModel.ViewHeight))
            {
                try
                {
                    variablesManagerForm.ShowDialog(owner);
                }
                finally
                {
                    // Pages whose GetCurrentPageConfig returns null are left out of the saved
                    // configs.
                    configVariablesViewModel.UpdateConfigs(variablesManagerForm.Width, variablesManagerForm.Height,
                        presenter.Pages.Select(p => p.GetCurrentPageConfig()).Where(c => c != null));
                }
            }
        }

        public VariableInfoBaseDecorator SelectVariable(ManagerVariablesPresenter presenter, IVariableReferenceService variableReferenceService, ConfigVariablesViewModel configVariablesViewModel, IWin32Window owner)
        {
            using (var variablesManagerForm = new VariablesManagerForm(presenter, variableReferenceService, configVariablesViewModel.ViewWidth, configVariablesViewModel.ViewHeight))
            {
                try
                {
                    // Any result other than OK, such as Cancel or closing the window, becomes
                    // OperationCanceledException, so callers must treat that exception as a
                    // cancelled pick.
                    if (variablesManagerForm.ShowDialog(owner) != DialogResult.OK)
                        throw new OperationCanceledException();
                    // The finally block saves the settings before this value reaches the caller.
                    return variablesManagerForm.SelectedPage.SelectedVariableDecorator;
                }
                finally
                {
                    configVariablesViewModel.UpdateConfigs(variablesManagerForm.Width,
                        variablesManagerForm.Height,
                        presenter.Pages.Select(p => p.GetCurrentPageConfig()).Where(c => c != null));
                }
            }
        }
    }
}
