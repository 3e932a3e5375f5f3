/*
 * An immutable pairing of an element snapshot with an integer input index, stored as given without
 * checks.
 */
namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements
{
    public sealed class ElementInputSnapshot
    {
        public ElementSnapshot ElementSnapshot { get; }

        public int Index { get; }

        public ElementInputSnapshot(ElementSnapshot elementSnapshot, int index)
        {
            ElementSnapshot = elementSnapshot;
            Index = index;
        }
    }
}
