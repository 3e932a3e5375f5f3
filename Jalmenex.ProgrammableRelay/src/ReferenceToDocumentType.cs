namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// Kind of the document that holds a link to a variable.
    /// </summary>
    public enum ReferenceToDocumentType
    {
        Device,
        ProgrammableRelayVariableBinding,

        /// <summary>
        /// The program's own scheme, a macro or a text of it: a link from there is internal.
        /// </summary>
        Scheme
    }
}
