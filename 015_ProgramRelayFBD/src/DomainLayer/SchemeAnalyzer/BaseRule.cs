/*
 * Chains rules into a singly linked list: Run applies this rule to the element and then forwards
 * the same element to the next rule, stopping at a rule with no successor.
 */
namespace ProgramRelayFBD.DomainLayer.SchemeAnalyzer;

using Nevron.Diagram;
using SchemeModels.Elements;

internal abstract class BaseRule
{
    private readonly BaseRule _nextRule;

    protected BaseRule(BaseRule nextRule)
    {
        _nextRule = nextRule;
    }

    internal abstract void ExecuteRule(Element element);

    internal void Run(Element element)
    {
        ExecuteRule(element);
        _nextRule?.Run(element);
    }

    /// <summary>
    /// Every access returns the same shared EmptyRule instance.
    /// </summary>
    internal static BaseRule Empty
    {
        get { return empty; }
    }

    private static readonly BaseRule empty = new EmptyRule();
}
