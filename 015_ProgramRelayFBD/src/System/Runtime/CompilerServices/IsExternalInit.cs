namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Compiler marker for init-only setters, defined locally for .NET Framework 4.8.
    /// </summary>
    internal static class IsExternalInit { }
}
