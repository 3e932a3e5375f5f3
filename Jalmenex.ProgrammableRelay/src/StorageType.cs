namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// Memory area of the device that holds a variable. Names that stand for the same area share its
    /// value.
    /// </summary>
    public enum StorageType
    {
        Undefined,
        Input,
        Output,
        InputOutput,
        Ram,
        Retain,
        Eeprom,
        Flash,
        SystemRetain,
        SystemRam,
        Rom,
        VisualizationRam,
        VisualizationRom,
        VisualizationResourcesRom,
        Network,
        TemporaryNetworkVariable,
        Standard,
        Auto,
        Private,
        Local,
        Current,
        Changeable,
        Var,
        Temporal,
        Immutable,
        Holding,
        Coil,
        DiscreteInput,
        FixedAddress,
        Bit,
        TableVariables,
        modbus_ascii,
        modbus_ascii_slave,
        MODBUS_SERVICE_LORA,
        Debug,

        NotDefined = Undefined,
        Empty = Undefined,
        INPUT = Input,
        OUTPUT = Output,
        Memory = Ram,
        VarRetain = Retain,
        StorageFlash = Flash,
        NetworkVariable = Network
    }
}
