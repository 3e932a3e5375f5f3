namespace Jalmenex.General
{
    /// <summary>
    /// Kind of a library component. None is the default value.
    /// </summary>
    public enum ComponentTypesEnum
    {
        None,
        Undefined,
        Device,
        DeviceTemplate,
        NetDevice,
        NetDevices,
        FbdDevice,
        ProgrammableRelay,
        ProgrammabelRelay,
        Macro,
        Macros,
        Macroes,
        MacroDetection,
        UserMacro,
        Function,
        FunctionBlock,
        FB,
        ST,
        StFb,
        StFunction,
        StFunctions,
        StFunctionBlocks,
        StandardComponent,
        StandardFunction,
        StandardFunctionBlock,
        ComplexStandartComponent,
        AdditionalFunctions,
        BlockOfLogic,
        LogicUnit,
        ControlElement,
        DiagnosticFb,
        External,
        HMI,
        Style,
        VisualizationStyle
    }
}
