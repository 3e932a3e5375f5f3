/*
 * Declares an empty internal attribute that marks the nullable attribute types declared alongside
 * it.
 */
#pragma warning disable CA1050 // Declare types in namespaces
namespace Microsoft.CodeAnalysis
#pragma warning restore CA1050 // Declare types in namespaces
{
  internal sealed class EmbeddedAttribute : global::System.Attribute
  {
  }
}
