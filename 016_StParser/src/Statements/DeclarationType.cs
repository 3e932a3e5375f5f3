namespace StParser.Statements
{
    /// <summary>
    /// The section a variable block declares: VAR, VAR_INPUT or VAR_OUTPUT.
    /// </summary>
    public enum DeclarationType
    {
        Local,
        Input,
        Output
    }
}
