/*
 * An immutable pairing of an element snapshot with an integer identificator for block elements.
 * Both values are stored as given, without checks.
 */
namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements
{
    public sealed class ElementBlockSnapshot
    {
        public ElementSnapshot ElementSnapshot { get; }

        public int Identificator { get; }

        public ElementBlockSnapshot(ElementSnapshot elementSnapshot, int identificator)
        {
            Identificator = identificator;
            ElementSnapshot = elementSnapshot;
        }
    }
}
