using System.Collections.Generic;
using Jalmenex.STLanguage.Properties;
using Jalmenex.STLanguage.SyntaxTree;
using StParser;
using StParser.Expressions;

namespace Jalmenex.STLanguage.Domain.Analyzers
{
    /// <summary>
    /// Checks that a variable read in an expression, whole or by an index, is declared; the targets
    /// of assignments are checked by VariableAssignmentTypeAnalizer.
    /// </summary>
    public class VariableReadAnalizer : IExpressionAnalizer
    {
        public IEnumerable<ProgramError> Analize(SyntaxNode node, ProgramEnvironment environment)
        {
            var name = node.InnerNode switch
            {
                VariableExpression variable => variable.Name,
                ArrayIndexInvocationExpression array => array.Name,
                _ => null
            };

            if (name != null && environment.GetVariable(name) == null)
                yield return new ProgramError(node.InnerNode, string.Format(Resources.ProgramError_VariableIsNotDeclared, name), environment.SourceFileId);
        }
    }
}
