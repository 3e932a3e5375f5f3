/*
 * Finds the minimum version string a function block needs by testing it against a sequence of
 * policy rules.
 */
using ProgramRelayFBD.DomainLayer.ST;

namespace ProgramRelayFBD.ApplicationLayer.ST
{
    internal sealed class GetStFunctionBlockMinRequiredVersionService : IGetCodeElementMinRequiredVersionService
    {
        private const string DefaultVersion = "2.0";

        private readonly IEnumerable<VersionPolicyRule<FunctionBlock>> _policyRules;
        private readonly IFunctionBlockRepository _functionBlockRepository;

        public GetStFunctionBlockMinRequiredVersionService(
            IEnumerable<VersionPolicyRule<FunctionBlock>> policyRules,
            IFunctionBlockRepository functionBlockRepository)
        {
            _policyRules = policyRules ?? throw new ArgumentNullException(nameof(policyRules));
            _functionBlockRepository = functionBlockRepository ??
                                       throw new ArgumentNullException(nameof(functionBlockRepository));
        }

        /// <summary>
        /// Loads the block by id and throws InvalidOperationException if none exists. Rules are
        /// tried in the order the sequence yields them and the first whose specification the block
        /// satisfies supplies the version, so rule order decides the outcome when several match. If
        /// no rule matches, DefaultVersion is returned.
        /// </summary>
        public string GetVersionBy(Guid codeElementId)
        {
            var funcBlock = _functionBlockRepository.LoadByUniqueId(codeElementId);
            if (funcBlock is null)
            {
                throw new InvalidOperationException($"Function block with ID '{codeElementId}' was not found.");
            }

            foreach (var policyRule in _policyRules)
            {
                if (policyRule.Specification.IsSatisfied(funcBlock))
                {
                    return policyRule.Version;
                }
            }

            return DefaultVersion;
        }
    }
}
