namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Lets init accessors compile for net48, which lacks this type.
    /// </summary>
    internal static class IsExternalInit
    {
    }
}
