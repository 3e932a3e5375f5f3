/*
 * Analysis rule with no check and a null next rule.
 */
using Nevron.Dom;

namespace ProgramRelayFBD
{
    internal sealed class EmptyRule : AnalysisBaseRule
    {
        public EmptyRule() : base(null) { }

        internal override void ExecuteRule(Element element) { }
    }
}
