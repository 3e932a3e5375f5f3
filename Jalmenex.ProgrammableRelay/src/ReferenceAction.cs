namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// How the holder of a link uses the variable: reads it in or sets it.
    /// </summary>
    public enum ReferenceAction
    {
        Input,
        Output
    }
}
