/*
 * Declares an empty, sealed, internal attribute class named EmbeddedAttribute.
 */
namespace Microsoft.CodeAnalysis
{
    internal sealed class EmbeddedAttribute : System.Attribute { }
}
