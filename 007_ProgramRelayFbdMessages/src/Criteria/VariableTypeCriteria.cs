namespace ProgramRelayFbd.Messages.Criteria
{
    /// <summary>
    /// Критерии выборки для <see cref="VariableType"/>
    /// </summary>
    public class VariableTypeCriteria : BaseCriteria
    {
        public VariableType VariableType { get; }

        /// <summary>
        /// Filters by one variable type.
        /// </summary>
        public VariableTypeCriteria(VariableType variableType) => VariableType = variableType;
    }
}
