/*
 * An immutable output element snapshot holding the element snapshot, an integer output index and
 * an execution order. They are stored as given, with no range or ordering checks.
 */
namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements
{
    public sealed class ElementOutputSnapshot
    {
        public ElementSnapshot ElementSnapshot { get; }

        public int Index { get; }

        public int OrderExecution { get; }
        
        public ElementOutputSnapshot(ElementSnapshot elementSnapshot, int index, int orderExecution)
        {
            ElementSnapshot = elementSnapshot;
            Index = index;
            OrderExecution = orderExecution;
        }
    }
}
