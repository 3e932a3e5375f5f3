/*
 * Matches remote network variables whose model has an RS-485 read function set, that is, anything
 * other than Rs485ReadFunction.NoFunction.
 */
namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications
{
    using ProgramRelayFBD.Helper;
    using Jalmenex.ProgrammableRelay;

    internal sealed class ReadFromVariableByModbusSpecification : DomainTemplates.ISpecification<RemoteNetworkVariableInfo>
    {
        public bool IsSatisfied(RemoteNetworkVariableInfo entity)
        {
            return entity.VariableModel.ReadFunction != Rs485ReadFunction.NoFunction;
        }
    }
}
