/*
 * Shows the replication form and returns the user's choices, or a failed Result that ends
 * replication.
 */
using Jalmenex.General;
using Jalmenex.InterfaceLora.Application.BoundaryObjects;
using Jalmenex.InterfaceLora.Application.Commands;

namespace Jalmenex.InterfaceLora.Application
{
    internal interface IShowReplicateFormService
    {
        Result<VariableReplicationData> Show(ShowReplicationFormCommand command);
    }
}
