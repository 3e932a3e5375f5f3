/*
 * Declares two operations that take the same presenter, variable reference service, view model and
 * owner window; one shows variables and the other returns a selected variable decorator.
 */
using System.Windows.Forms;

namespace ProgramRelayFBD.ApplicationLayer
{
    public interface IShowVariablesManager 
    {
        void Show(
            ManagerVariablesPresenter presenter,
            ProgramRelayFBD.ApplicationLayer.SchemeEditor.IVariableReferenceService variableReferenceService,
            ProjectSession.ConfigVariablesViewModel configVariablesViewModel,
            IWin32Window owner);

        VariableInfoBaseDecorator SelectVariable(
            ManagerVariablesPresenter presenter,
            ProgramRelayFBD.ApplicationLayer.SchemeEditor.IVariableReferenceService variableReferenceService,
            ProjectSession.ConfigVariablesViewModel configVariablesViewModel,
            IWin32Window owner);
    }
}
