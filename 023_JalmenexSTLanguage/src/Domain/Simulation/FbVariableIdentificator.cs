using System.Collections.Generic;
using DomainTemplates;

namespace Jalmenex.STLanguage.Domain.Simulation
{
    /// <summary>
    /// Names one variable of one function block instance: the variable's index in its template and
    /// the instance id.
    /// </summary>
    public class FbVariableIdentificator : ValueObject<FbVariableIdentificator>
    {
        public FbVariableIdentificator(int variableIndex, int fbInstanceId)
        {
            VariableIndex = variableIndex;
            FbInstanceId = fbInstanceId;
        }

        public int VariableIndex { get; }
        public int FbInstanceId { get; }

        protected override IEnumerable<object> GetEqualityAttributes()
        {
            yield return VariableIndex;
            yield return FbInstanceId;
        }
    }
}
