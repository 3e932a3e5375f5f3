namespace Jalmenex.General
{
    /// <summary>
    /// Kind of a library component. None is the default value. The names that share a value are
    /// one kind under the names its readers, lists and servers give it.
    /// </summary>
    public enum ComponentTypesEnum
    {
        None,
        Undefined = None,
        Device,
        DeviceTemplate = Device,
        NetDevice = Device,
        NetDevices = Device,
        FbdDevice = Device,
        ProgrammableRelay = Device,
        ProgrammabelRelay = Device,
        LogicUnit = Device,
        Macro,
        Macros = Macro,
        Macroes = Macro,
        MacroDetection = Macro,
        UserMacro = Macro,
        BlockOfLogic = Macro,
        Function,
        StFunction = Function,
        StFunctions = Function,
        External = Function,
        ControlElement = Function,
        StandardFunction = Function,
        StandardComponent = Function,
        DiagnosticFb = Function,
        FunctionBlock,
        FB = FunctionBlock,
        ST = FunctionBlock,
        StFb = FunctionBlock,
        StFunctionBlocks = FunctionBlock,
        HMI = FunctionBlock,
        StandardFunctionBlock = FunctionBlock,
        ComplexStandartComponent = FunctionBlock,
        VisualizationStyle,
        Style = VisualizationStyle,
        AdditionalFunctions = VisualizationStyle
    }
}
