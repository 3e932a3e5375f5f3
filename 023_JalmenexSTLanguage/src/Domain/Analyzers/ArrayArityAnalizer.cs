/*
 * Reports a program error when an array element access supplies a different number of indices than
 * the array variable's type declares ranges. Nodes that are not array index expressions, and names
 * that do not resolve to an array-typed variable, yield no errors.
 */
using System.Collections.Generic;
using System.Linq;
using Jalmenex.STLanguage.Properties;
using Jalmenex.STLanguage.SyntaxTree;
using StParser;
using StParser.Expressions;
using StParser.Types;

namespace Jalmenex.STLanguage.Domain.Analyzers
{
    public class ArrayArityAnalizer : IExpressionAnalizer
    {
        public IEnumerable<ProgramError> Analize(SyntaxNode node, ProgramEnvironment environment)
        {
            if (!(node.InnerNode is ArrayIndexInvocationExpression arrayIndexExpr)) yield break;

            var arrayVariable = environment.GetVariable(arrayIndexExpr.Name);
            if (!(arrayVariable?.Type is ArrayType arrayType)) yield break;

            // One index is expected per declared range. For example, an array declared with two
            // ranges and accessed as a[1] gives expected 2 and actual 1, which yields one error.
            int expectedIndexCount = arrayType.Ranges.Count;
            int actualIndexCount = arrayIndexExpr.InvocationExpressions.Count();

            if (expectedIndexCount != actualIndexCount)
            {
                string message = string.Format(
                    Resources.ProgramError_ArrayElementAccessArgumentsCount,
                    expectedIndexCount,
                    actualIndexCount);

                yield return new ProgramError(arrayIndexExpr, message, environment.SourceFileId);
            }
        }
    }
}
