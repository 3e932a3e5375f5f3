using System.Collections.Generic;
using System.Linq;
using Jalmenex.STLanguage.Domain.SyntaxTree;

namespace Jalmenex.STLanguage.Domain.Compilation
{
    /// <summary>
    /// The compiled shape of a function block: its variables, each with the index under which an
    /// instance keeps its value.
    /// </summary>
    public class FunctionBlockTemplate
    {
        public FunctionBlockTemplate(
            string sourceFileId,
            string name,
            IEnumerable<FunctionBlockTemplateVariable> inputVariables,
            IEnumerable<Variable> variables)
        {
            SourceFileId = sourceFileId;
            Name = name;
            InputVariables = inputVariables.ToArray();
            Variables = variables.ToArray();
        }

        public string SourceFileId { get; }
        public string Name { get; }
        public IReadOnlyCollection<FunctionBlockTemplateVariable> InputVariables { get; }

        /// <summary>
        /// All variables, the inputs included, in index order.
        /// </summary>
        public IReadOnlyCollection<Variable> Variables { get; }

        /// <summary>
        /// Returns null when no variable has the index.
        /// </summary>
        public Variable FindVariableByIndex(int index)
        {
            return Variables.FirstOrDefault(item => item switch
            {
                FunctionBlockTemplateVariable variable => variable.Index == index,
                VariableAsFunctionBlockInstance instance => instance.Index == index,
                _ => false
            });
        }
    }
}
