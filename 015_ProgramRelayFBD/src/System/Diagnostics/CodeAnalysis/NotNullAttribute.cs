namespace System.Diagnostics.CodeAnalysis
{
    /// <summary>
    /// Marks a value that is never null on return, defined locally for .NET Framework 4.8.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.ReturnValue, Inherited = false)]
    internal sealed class NotNullAttribute : Attribute
    {
    }
}
