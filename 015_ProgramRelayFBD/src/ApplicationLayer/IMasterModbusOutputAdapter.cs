namespace ProgramRelayFBD.ApplicationLayer
{
    /// <summary>
    /// The way out of the program to the Modbus master module.
    /// </summary>
    internal interface IMasterModbusOutputAdapter
    {
    }
}
