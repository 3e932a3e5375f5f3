/*
 * Compares pasted variables by name, type and runtime class, then requires every extra rule that
 * applies to that pair to agree as well.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.DomainLayer.Services.PasteToDiagram
{
    internal class PasteVariableComparer : IEqualityComparer<BaseVariableInfo>
    {
        private readonly IEnumerable<IVariablesEqualityRule> _additionalRules;
        private readonly BasePasteVariableComparer _baseComparer = new();

        public PasteVariableComparer(IEnumerable<IVariablesEqualityRule> additionalRules)
        {
            _additionalRules = additionalRules ?? throw new ArgumentNullException(nameof(additionalRules));
        }

        public bool Equals(BaseVariableInfo x, BaseVariableInfo y)
        {
            // Rules are chosen per pair. For example, two network variables get only the network
            // rule. When no rule applies, All returns true and the base result decides.
            var rules = _additionalRules.Where(r => r.IsApplicable(x, y));
            
            return _baseComparer.Equals(x, y) && rules.All(r => r.Equals(x, y));
        }

        /// <summary>
        /// The hash comes only from the base comparer. This stays consistent because the rules can
        /// only make base-equal pairs unequal, never the reverse.
        /// </summary>
        public int GetHashCode(BaseVariableInfo obj)
        {
            return _baseComparer.GetHashCode(obj);
        }
    }
}
