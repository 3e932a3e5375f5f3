/*
 * Wraps one rule and reports the opposite of its result for each value tested.
 */
namespace DomainTemplates.Specifications
{
    public sealed class NotSpecification<T> : ISpecification<T>
    {
        private readonly ISpecification<T> _specification;

        public NotSpecification(ISpecification<T> specification)
        {
            _specification = specification;
        }

        public bool IsSatisfied(T entity)
        {
            return !_specification.IsSatisfied(entity);
        }
    }
}
