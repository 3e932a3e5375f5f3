using System;

namespace Jalmenex.General.Annotations
{
    /// <summary>
    /// Marks an element whose value may be null, so the code that uses it must check.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property |
                    AttributeTargets.Delegate | AttributeTargets.Field | AttributeTargets.Event)]
    public sealed class CanBeNullAttribute : Attribute
    {
    }
}
