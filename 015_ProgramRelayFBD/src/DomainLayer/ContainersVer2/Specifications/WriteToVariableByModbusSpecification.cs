namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications
{
    using ProgramRelayFBD.Helper;
    using Jalmenex.ProgrammableRelay;

    internal sealed class WriteToVariableByModbusSpecification : DomainTemplates.ISpecification<RemoteNetworkVariableInfo>
    {
        /// <summary>
        /// Independent of the read check. Rs485WriteFunction.NoFunction leaves the variable without a write
        /// function here.
        /// </summary>
        public bool IsSatisfied(RemoteNetworkVariableInfo entity)
        {
            return entity.VariableModel.WriteFunction != Rs485WriteFunction.NoFunction;
        }
    }
}
