/*
 * Combines rules so that a value passes when any inner rule passes. Evaluation stops at the first
 * success, and an empty list fails.
 */
using System.Linq;

namespace DomainTemplates.Specifications
{
    public sealed class OrSpecification<T> : ISpecification<T>
    {
        private readonly ISpecification<T>[] _specifications;

        public OrSpecification(params ISpecification<T>[] specifications)
        {
            _specifications = specifications;
        }

        public bool IsSatisfied(T entity)
        {
            return _specifications.Any(item => item.IsSatisfied(entity));
        }
    }
}
