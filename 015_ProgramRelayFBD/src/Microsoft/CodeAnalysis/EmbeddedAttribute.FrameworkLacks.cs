/*
 * Declares an empty, sealed, internal attribute named EmbeddedAttribute.
 */
namespace Microsoft.CodeAnalysis
{
    internal sealed class EmbeddedAttribute : System.Attribute
    { }
}
