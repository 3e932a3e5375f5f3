/*
 * An immutable counter snapshot built on ElementBlockSnapshot. It adds a retain flag and a float
 * final value, all stored as passed without validation.
 */
namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements
{
    public sealed class ElementCounterCtSnapshot
    {
        public ElementBlockSnapshot ElementBlockSnapshot { get; }
        public bool IsUseRetain { get; }
        public float FinalValue { get; }

        public ElementCounterCtSnapshot(ElementBlockSnapshot elementBlockSnapshot, bool isUseRetain, float finalValue)
        {
            ElementBlockSnapshot = elementBlockSnapshot;
            IsUseRetain = isUseRetain;
            FinalValue = finalValue;
        }
    }
}
