/*
 * Pairs a version string with a specification over T; both must be non-null, but an empty version
 * string is accepted.
 */
using System;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.ST
{
    public class VersionPolicyRule<T>
    {
        public VersionPolicyRule(string version, ISpecification<T> specification)
        {
            Version = version ?? throw new ArgumentNullException(nameof(version));
            Specification = specification ?? throw new ArgumentNullException(nameof(specification));
        }

        public string Version { get; }

        public ISpecification<T> Specification { get; }
    }
}
