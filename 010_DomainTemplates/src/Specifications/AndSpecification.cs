/*
 * Combines rules so that a value passes only when every inner rule passes. Evaluation stops at the
 * first failure, and an empty list passes.
 */
using System.Linq;

namespace DomainTemplates.Specifications
{
    public sealed class AndSpecification<T> : ISpecification<T>
    {
        private readonly ISpecification<T>[] _specifications;

        public AndSpecification(params ISpecification<T>[] specifications)
        {
            _specifications = specifications;
        }

        public bool IsSatisfied(T entity)
        {
            return _specifications.All(item => item.IsSatisfied(entity));
        }
    }
}
