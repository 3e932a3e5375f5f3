namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// Kind of the document that holds a link to a variable.
    /// </summary>
    public enum ReferenceToDocumentType
    {
        Device,
        ProgrammableRelayVariableBinding
    }
}
