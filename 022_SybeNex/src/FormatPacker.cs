/*
 * Packs a whole object tree or a single attribute by delegating to their own byte methods.
 */
namespace SybeNex
{
    public class FormatPacker
    {
        public byte[] PackObj(FormatObject root)
        {
            // Packing can add or remove size attributes on the root and its descendants.
            return root.GetObjectBytes();
        }
        public byte[] PackAttr(FormatAttribute attribute)
        {
            return attribute.GetAttributeBytes();
        }
    }
}
