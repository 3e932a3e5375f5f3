/*
 * Command that keeps the variable manager and main form presenter it is constructed with; the
 * constructor stores both as given, with no null checks, and Execute reads neither of them.
 */
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.InfrastructureLayer.Adapters;

namespace ProgramRelayFBD.ApplicationLayer.Commands
{
    public sealed class RestoreReferencesFromVisualizationCommand : ICommand
    {
        private readonly IVariableManager _variableManager;
        private readonly FormPresenter _mainPresenter;

        public RestoreReferencesFromVisualizationCommand(IVariableManager variableManager, FormPresenter mainPresenter)
        {
            this._variableManager = variableManager;
            this._mainPresenter = mainPresenter;
        }

        public void Execute()
        {
        }
    }
}
