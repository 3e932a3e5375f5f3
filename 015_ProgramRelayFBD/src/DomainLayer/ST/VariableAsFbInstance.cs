/*
 * Variable holding a nested function block instance: always private storage and FunctionalBlock
 * type, plus its block template name. Its snapshot wraps the base snapshot with the template name,
 * and equality adds the template name after the base attributes.
 */
using System.Collections.Generic;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ST
{
    public sealed class VariableAsFbInstance : Variable
    {
        public VariableAsFbInstance(string name, string templateName)
            : base(name, StorageType.Private, VariableType.FunctionalBlock)
        {
            TemplateName = templateName;
        }

        internal VariableAsFbInstance(VariableAsFbInstanceSnapshot snapshot)
            : base(snapshot.VariableSnapshot)
        {
            TemplateName = snapshot.FunctionBlockTemplateName;
        }

        public string TemplateName { get; }

        internal VariableAsFbInstanceSnapshot CreateSnapshot() =>
            new VariableAsFbInstanceSnapshot(CreateVariableSnapshot(), TemplateName);

        protected override IEnumerable<object> GetEqualityAttributes()
        {
            foreach (var value in base.GetEqualityAttributes())
            {
                yield return value;
            }

            yield return TemplateName;
        }
    }
}
