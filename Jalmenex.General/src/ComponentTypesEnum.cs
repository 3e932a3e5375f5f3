namespace Jalmenex.General
{
    /// <summary>
    /// Kind of a library component. None is the default value.
    /// </summary>
    public enum ComponentTypesEnum
    {
        None,
        Device,
        ProgrammableRelay,
        Macro
    }
}
