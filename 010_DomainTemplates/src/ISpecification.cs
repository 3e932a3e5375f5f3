/*
 * Contract for a yes-or-no rule tested against a single value.
 */
namespace DomainTemplates
{
    public interface ISpecification<in T>
    {
        bool IsSatisfied(T entity);
    }
}
