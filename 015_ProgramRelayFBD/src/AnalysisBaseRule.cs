/*
 * A chain of analysis rules: Run applies this rule's ExecuteRule to an element, then hands the
 * same element to the next rule, so every rule in the chain sees it in construction order.
 */
namespace ProgramRelayFBD
{
    internal abstract class AnalysisBaseRule
    {
        private readonly AnalysisBaseRule _nextRule;
        private static readonly AnalysisBaseRule empty = new EmptyRule();

        internal static AnalysisBaseRule Empty
        {
            get { return empty; }
        }

        protected AnalysisBaseRule(AnalysisBaseRule nextRule)
        {
            _nextRule = nextRule;
        }

        internal void Run(Element element)
        {
            ExecuteRule(element);
            _nextRule?.Run(element);
        }

        internal abstract void ExecuteRule(Element element);
    }
}
