namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// How the holder of a link uses the variable: reads it in or sets it. Names that stand for the
    /// same use share its value.
    /// </summary>
    public enum ReferenceAction
    {
        Input,
        Output,
        ReadWrite,
        None,
        Standard,
        Connect,
        ReadT,
        ReadW,
        WriteBeforeFirstRead,
        ChangeReference,
        AddReference,
        Pulse,

        Read = Input,
        Reading = Input,
        Write = Output,
        WriteValue = Output,
        ReadAndWrite = ReadWrite,
        TwoWay = ReadWrite,
        Default = None
    }
}
