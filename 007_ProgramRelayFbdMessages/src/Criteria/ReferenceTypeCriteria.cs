namespace ProgramRelayFbd.Messages.Criteria
{
    /// <summary>
    /// Критерии выборки для <see cref="ReferenceType"/>
    /// </summary>
    public class ReferenceTypeCriteria : BaseCriteria
    {
        public ReferenceType ReferenceType { get; }

        /// <summary>
        /// Filters by one reference type.
        /// </summary>
        public ReferenceTypeCriteria(ReferenceType referenceType) => ReferenceType = referenceType;
    }
}
