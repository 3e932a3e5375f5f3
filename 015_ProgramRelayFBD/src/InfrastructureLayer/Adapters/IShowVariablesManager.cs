/*
 * Opens the variables manager window in two ways, each taking the same presenter, reference
 * service, view model and owner: Show only displays it, while SelectVariable returns a nullable
 * variable.
 */
using ProgramRelayFBD.ApplicationLayer.ProjectSession;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using System.Windows.Forms;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters;

public interface IShowVariablesManager
{
    public void Show(ManagerVariablesPresenter presenter,
        IVariableReferenceService variableReferenceService,
        ConfigVariablesViewModel configVariablesViewModel,
        IWin32Window owner);

    public VariableInfoBaseDecorator? SelectVariable(ManagerVariablesPresenter presenter,
        IVariableReferenceService variableReferenceService,
        ConfigVariablesViewModel configVariablesViewModel,
        IWin32Window owner);
}
