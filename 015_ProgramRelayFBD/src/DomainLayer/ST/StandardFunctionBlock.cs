/*
 * Entity for a standard function block whose unique attribute is its name. It holds its variables,
 * copied into an array, and its source file id. CreateFunctionalBlockTemplate builds a template
 * under the reserved block id with one variable template per variable.
 */
using System.Collections.Generic;
using System.Linq;
using DomainTemplates;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ST
{
    public sealed class StandardFunctionBlock : Entity<string>
    {
        public StandardFunctionBlock(string name, IEnumerable<Variable> variables, System.Guid sourceFileId)
        {
            Name = name;
            SourceFileId = sourceFileId;
            Variables = variables.ToArray();
        }

        public string Name { get; }

        public IReadOnlyList<Variable> Variables { get; }

        public System.Guid SourceFileId { get; }

        protected override string GetUniqueAttribute() => Name;

        internal FunctionalBlockTemplate CreateFunctionalBlockTemplate()
        {
            return new FunctionalBlockTemplate(FB.SYSTEM_RESERVED, Name, Variables.Select(item =>
            {
                // Typed variables supply their own template, nested block instances become private
                // FunctionalBlock-typed templates, and any other Variable subtype raises
                // NotSupportedException.
                switch (item)
                {
                    case FunctionalBlockVariable variableByType:
                        return variableByType.CreateVariableTemplate();

                    case VariableAsFbInstance variableByFb:
                        return new VariableTemplate(variableByFb.Name, VariableType.FunctionalBlock, StorageType.Private, null);

                    default:
                        throw new System.NotSupportedException();
                }
            }));
        }
    }
}
