using System;

namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// Marks a property or a value that is shown only for a device that works with strings.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class BrowsableStringAttribute : Attribute
    {
    }
}
