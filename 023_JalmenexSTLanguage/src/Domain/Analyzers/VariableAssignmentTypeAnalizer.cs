/*
 * Checks that the value assigned in an assignment statement has a type equivalent to the type of
 * its target. A dotted target is handled by AnalyzeByFunctionBlockInvocation. That path requires
 * the name before the dot to be a declared variable that is a function block instance, and the
 * member to be one of the template's input variables. Every other target goes through
 * AnalyzeByDefault, which looks up the target identifier and reports it if it is undeclared. Both
 * paths take the expression type from the child syntax node wrapping the expression. Both end in
 * AnalyzeExpressionByType, which narrows the target type through TypeFromTarget and yields at most
 * one error.
 */
using Jalmenex.STLanguage.Domain.Compilation;
using Jalmenex.STLanguage.Domain.SyntaxTree;
using Jalmenex.STLanguage.Properties;
using Jalmenex.STLanguage.SyntaxTree;
using StParser;
using StParser.Assignment;
using StParser.Expressions;
using StParser.Statements;
using StParser.Types;
using System;
using System.Collections.Generic;
using System.Linq;


namespace Jalmenex.STLanguage.Domain.Analyzers
{
    public class VariableAssignmentTypeAnalizer : IExpressionAnalizer
    {
        public IEnumerable<ProgramError> Analize(SyntaxNode node, ProgramEnvironment environment)
        {
            if (node.InnerNode is not AssignmentStatement assignment)
                return Enumerable.Empty<ProgramError>();

            if (assignment.Target is IdentifierVariableAccessByDotAssignmentTarget left)
                return AnalyzeByFunctionBlockInvocation(node, environment, left);

            return AnalyzeByDefault(node, environment, assignment);
        }

        /// <summary>
        /// A bit target always takes Bool. An array target takes the element type when the variable
        /// is an ArrayType, and otherwise the variable's own type. For example, assigning to arr[2]
        /// where arr is an array of Int gives Int. Any other target uses the variable's type
        /// unchanged.
        /// </summary>
        private static StType TypeFromTarget(IAssignmentTarget target, IVariable variable)
        {
            var type = variable.Type;
            return target switch
            {

                        BitAssignmentTarget => StType.Bool,
                        ArrayAssignmentTarget => type is ArrayType array ? array.ElementType : variable.Type,
                    _ => variable.Type,
            };
        }

        private static IEnumerable<ProgramError> AnalyzeByFunctionBlockInvocation(SyntaxNode node, ProgramEnvironment environment, IdentifierVariableAccessByDotAssignmentTarget assignmentTarget)
        {
            // Analize calls this only after the same type test, so this throw guards against a
            // direct call with another node.
            if (node.InnerNode is not AssignmentStatement assignment)
                throw new InvalidOperationException();

            var fbTemplateVariable = environment.GetVariable(assignmentTarget.IdentifierNameBeforeDot);

            if (fbTemplateVariable == null)
            {
                yield return new ProgramError(node.InnerNode, string.Format(Resources.ProgramError_FunctionInvocationError, assignmentTarget.IdentifierNameBeforeDot), environment.SourceFileId);
                yield break;
            }

            // A declared name that is not a function block instance is reported here and the
            // remaining checks are skipped.
            if (fbTemplateVariable is not VariableAsFunctionBlockInstance)
            {
                yield return new ProgramError(node.InnerNode, Resources.ProgramError_BitAccesssMustBeIntInRange, environment.SourceFileId);
                yield break;
            }

            // The instance variable's type name is used as the function block template name.
            var fbName = environment.GetVariable(assignmentTarget.IdentifierNameBeforeDot)?.Type.Name ?? throw new InvalidOperationException();
            var fbTemplate = environment.GetFunctionBlockTemplate(fbName);

            // Only input variables are searched, matched case-insensitively. SingleOrDefault
            // throws if more than one input matches. A missing template also leaves this null, so
            // it leads to the bad-arguments error below.
            var fbVariable = fbTemplate?.InputVariables.SingleOrDefault(v => string.Equals(v.Name, assignmentTarget.Identifier, StringComparison.OrdinalIgnoreCase));

            if (fbVariable == null)
            {
                yield return new ProgramError(node.InnerNode, string.Format(Resources.ProgramError_FbInvocationBadArguments, fbName), environment.SourceFileId);
                yield break;
            }

            // The expression's type is read from the child node whose inner element is the
            // assigned expression.
            var expressionType = AnalizerHelper.SelectByInner(node.Children, assignment.Expression).Type;

            foreach (ProgramError error in AnalyzeExpressionByType(assignmentTarget, fbVariable, expressionType, node.InnerNode, environment.SourceFileId, environment))
            {
                yield return error;
            }
        }

        private static IEnumerable<ProgramError> AnalyzeByDefault(SyntaxNode node, ProgramEnvironment environment, AssignmentStatement assignment)
        {
            var variable = environment.GetVariable(assignment.Target.Identifier);

            // An InvalidExpression yields no error from this analyzer, even when the target is
            // undeclared.
            if (assignment.Expression is InvalidExpression)
                yield break;

            if (variable != null)
            {
                var expressionType = AnalizerHelper.SelectByInner(node.Children, assignment.Expression).Type;
                // This path reports errors at the assignment's GeneralErrorPosition, while the
                // function block path reports at the whole node.
                foreach (ProgramError error in AnalyzeExpressionByType(assignment.Target, variable, expressionType, assignment.GeneralErrorPosition, environment.SourceFileId, environment))
                {
                    yield return error;
                }
            }
            else
            {
                string msg = string.Format(Resources.ProgramError_VariableIsNotDeclared, assignment.Target.Identifier);
                yield return new ProgramError(assignment, msg, environment.SourceFileId);
            }
        }

        private static IEnumerable<ProgramError> AnalyzeExpressionByType(IAssignmentTarget assignmentTarget, IVariable variable, StType expressionType, ICodeElement errorPosition, string sourceFileId, ProgramEnvironment environment)
        {
            var targetType = TypeFromTarget(assignmentTarget, variable);

            // Targets whose type is a function block are reported once, without the equivalence
            // test below.
            if (environment.GetFunctionBlockTemplate(targetType.Name) != null)
            {
                yield return new ProgramError(errorPosition, string.Format(Resources.ProgramError_CannotAssignExpressionOfTargetType, expressionType, targetType), sourceFileId);
                yield break;
            }

            // The types need only be equivalent according to AreEquivalent; no error is produced
            // in that case.
            if (targetType.AreEquivalent(expressionType))
                yield break;

            string msg = string.Format(Resources.ProgramError_CannotAssignExpressionOfTargetType, expressionType, targetType);
            yield return new ProgramError(errorPosition, msg, sourceFileId);
        }
    }
}
