namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// Kind of the document in whose library an element shows.
    /// </summary>
    public enum TypeDocument
    {
        FBD
    }
}
