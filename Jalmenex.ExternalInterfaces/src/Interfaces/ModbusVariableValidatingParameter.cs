namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// Parameter of a Modbus variable that the owning module checks.
    /// </summary>
    public enum ModbusVariableValidatingParameter
    {
        VariableAddress,
        RegistersCount
    }
}
