namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications
{
    using ProgramRelayFBD.Helper;
    using Jalmenex.ProgrammableRelay;

    internal sealed class WriteToVariableByModbusSpecification : DomainTemplates.ISpecification<RemoteNetworkVariableInfo>
    {
        /// <summary>
        /// Independent of the read check. ModbusFunction.None leaves the variable without a write
        /// function here.
        /// </summary>
        public bool IsSatisfied(RemoteNetworkVariableInfo entity)
        {
            return entity.VariableModel.WriteFunction != ModbusFunction.None;
        }
    }
}
