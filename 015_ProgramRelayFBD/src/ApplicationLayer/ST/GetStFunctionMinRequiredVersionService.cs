/*
 * Finds the minimum version string an ST function needs by testing it against a sequence of policy
 * rules.
 */
using ProgramRelayFBD.DomainLayer.ST;

namespace ProgramRelayFBD.ApplicationLayer.ST
{
    internal sealed class GetStFunctionMinRequiredVersionService : IGetCodeElementMinRequiredVersionService
    {
        private const string DefaultVersion = "2.0";

        private readonly IEnumerable<VersionPolicyRule<Function>> _policyRules;
        private readonly IFunctionRepository _functionRepository;

        public GetStFunctionMinRequiredVersionService(
            IEnumerable<VersionPolicyRule<Function>> policyRules,
            IFunctionRepository functionRepository)
        {
            _policyRules = policyRules ?? throw new ArgumentNullException(nameof(policyRules));
            _functionRepository = functionRepository ?? throw new ArgumentNullException(nameof(functionRepository));
        }

        /// <summary>
        /// An unknown id throws InvalidOperationException. Rules are checked in sequence order and
        /// the first satisfied specification wins, so when several rules match, the earlier one
        /// decides; with no match the method returns DefaultVersion.
        /// </summary>
        public string GetVersionBy(Guid codeElementId)
        {
            var func = _functionRepository.LoadByUniqueId(codeElementId);

            if (func is null)
            {
                throw new InvalidOperationException($"Function with ID '{codeElementId}' was not found.");
            }

            foreach (var policyRule in _policyRules)
            {
                if (policyRule.Specification.IsSatisfied(func))
                {
                    return policyRule.Version;
                }
            }

            return DefaultVersion;
        }
    }
}
