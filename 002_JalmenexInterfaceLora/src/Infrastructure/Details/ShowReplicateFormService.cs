using Jalmenex.General;
using Jalmenex.InterfaceLora.Application;
using Jalmenex.InterfaceLora.Application.BoundaryObjects;
using Jalmenex.InterfaceLora.Application.Commands;
using Jalmenex.InterfaceLora.Infrastructure.Adapters.Presenters;
using Jalmenex.InterfaceLora.Infrastructure.Details.Views;

namespace Jalmenex.InterfaceLora.Infrastructure.Details
{
    /// <summary>
    /// Shows the replication window; closing it without OK fails the replication.
    /// </summary>
    internal sealed class ShowReplicateFormService : IShowReplicateFormService
    {
        public Result<VariableReplicationData> Show(ShowReplicationFormCommand command)
        {
            var presenter = new VariableReplicationPresenter(command.VariableName, command.MinAddressStep);
            var window = new VariableReplicationWindow(presenter);
            if (window.ShowDialog() != true)
            {
                return Result<VariableReplicationData>.Failure();
            }

            // The window offers steps from 1; a step below the variable's register count would
            // overlap the copies, so it is raised to that count.
            return Result<VariableReplicationData>.Success(new VariableReplicationData(presenter.BaseVariableName,
                presenter.StartNumber, presenter.Count, Math.Max(presenter.AddressStep, presenter.MinAddressStep)));
        }
    }
}
