/*
 * Keeps a count-up counter's block part and its final value, both set once in the constructor and
 * read-only afterwards.
 */
namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements
{
    /// <summary>
    /// Count-up counter snapshot with its final value.
    /// </summary>
    public sealed class ElementCounterCtuSnapshot
    {
        public ElementBlockSnapshot ElementBlockSnapshot { get; }
        public float FinalValue { get; }

        public ElementCounterCtuSnapshot(ElementBlockSnapshot elementBlockSnapshot, float finalValue)
        {
            ElementBlockSnapshot = elementBlockSnapshot;
            FinalValue = finalValue;
        }
    }
}
