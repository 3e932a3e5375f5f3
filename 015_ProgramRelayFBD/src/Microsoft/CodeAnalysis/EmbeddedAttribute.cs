/*
 * Declares an empty internal marker attribute in the Microsoft.CodeAnalysis namespace.
 */
namespace Microsoft.CodeAnalysis;
    
#pragma warning disable IDE0060 // Remove unused parameter
    
/// <summary>
/// The allowed targets cover assemblies, modules, types, members, events and delegates, but not
/// parameters, return values or generic parameters.
/// </summary>
[AttributeUsage(
    AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Module |
                AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Constructor |
                AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field |
                AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Delegate
)]
internal sealed class EmbeddedAttribute : Attribute
{
}
