/*
 * Gives each expression node a language type and reports when the two operands of a binary
 * expression disagree. Analize reads the types already stored on the node's children and passes
 * them, with the parser node, to TypeOf. It writes the result back into node.Type, so each child
 * must be handled before its parent. TypeOf maps literals and comparisons to fixed types and looks
 * up variables, array elements, function block members and function return types in the
 * environment. Operators and brackets take their first operand's type, and anything it cannot
 * resolve becomes Undefined.
 */
using System.Collections.Generic;
using System.Linq;
using Jalmenex.STLanguage.Domain.SyntaxTree;
using Jalmenex.STLanguage.Properties;
using Jalmenex.STLanguage.SyntaxTree;
using StParser;
using StParser.Expressions;
using StParser.Types;

namespace Jalmenex.STLanguage.Domain.Analyzers
{
    /// <summary>
    /// Finds the type of an expression node and stores it in the node. The children must have
    /// their types already, so the nodes are given children first, before any other analyzer runs.
    /// </summary>
    public class ExpressionTypeAnalizer : IExpressionAnalizer
    {
        public IEnumerable<ProgramError> Analize(SyntaxNode node, ProgramEnvironment environment)
        {
            // The children's types are read as they stand, so an earlier call on each child must
            // already have set them.
            var childTypes = node.Children.Select(child => child.Type).ToArray();
            node.Type = TypeOf(node.InnerNode, childTypes, environment);

            // Both operands of an operation must be of one type. Operands of unknown type have
            // their own errors.
            if (node.InnerNode is BinaryExpression binary
                && childTypes.Length == 2
                && childTypes.All(type => type != StType.Undefined)
                && !childTypes[0].AreEquivalent(childTypes[1])
                && !childTypes[1].AreEquivalent(childTypes[0]))
            {
                // Reached only when neither type is equivalent to the other in either direction;
                // the message names the left operand's type first, then the right's.
                string message = string.Format(Resources.ProgramError_OperandTypesMismatch, childTypes[0], childTypes[1]);
                return new[] { new ProgramError(binary, message, environment.SourceFileId) };
            }

            // A node that is not binary, has an Undefined operand, or has matching operand types
            // yields no error, though its type has still been stored.
            return Enumerable.Empty<ProgramError>();
        }

        private static StType TypeOf(ISyntaxNode node, StType[] childTypes, ProgramEnvironment environment)
        {
            switch (node)
            {
                case IntegerExpression _:
                    return StType.Int;
                case FloatExpression _:
                    return StType.Real;
                case BooleanExpression _:
                case BitAccessExpression _:
                case EqualityExpression _:
                case NotEqualityExpression _:
                case GreaterThanExpression _:
                case GreaterOrEqualsThanExpression _:
                case LesserThanExpression _:
                case LesserOrEqualsThanExpression _:
                    return StType.Bool;
                case TimeValueExpression _:
                    return StType.Time;
                case DateTimeValueExpression _:
                    return StType.DateTimeSince2000;
                case VariableExpression variable:
                    // An undeclared name gives Undefined here, and VariableReadAnalizer reports
                    // the missing declaration.
                    return environment.GetVariable(variable.Name)?.Type ?? StType.Undefined;
                case ArrayIndexInvocationExpression array:
                    // An unknown array name passes null, which is not an ArrayType, so ElementType
                    // returns Undefined without a separate null check.
                    return ElementType(environment.GetVariable(array.Name)?.Type);
                case IdentifierVariableAccessByDotExpression access:
                    // The instance's declared type name selects the function block template, and
                    // the member is then found by name, ignoring case.
                    return FunctionBlockVariable(environment, access.IdentifierNameBeforeDot, access.VariableName)?.Type ?? StType.Undefined;
                case IdentifierArrayVariableAccessByDotExpression access:
                    return ElementType(FunctionBlockVariable(environment, access.IdentifierNameBeforeDot, access.Variable.Name)?.Type);
                case FunctionInvocationExpression invocation:
                    // An unknown function, or a return type that is not an StType, gives
                    // Undefined.
                    return environment.GetFunction(invocation.Name)?.ReturnType as StType ?? StType.Undefined;
                // Arithmetic, logic, negation and brackets give the type of their first operand.
                case BinaryExpression _:
                // These read childTypes[0], so each such node must have at least one child, or the
                // index throws.
                case NotExpression _:
                case NegationExpression _:
                case GroupingExpression _:
                    return childTypes[0];
                default:
                    return StType.Undefined;
            }
        }

        /// <summary>
        /// Only an array type has an element type; for example, indexing an Int variable, or an
        /// unknown one, types the expression as Undefined.
        /// </summary>
        private static StType ElementType(StType type)
        {
            return type is ArrayType arrayType ? arrayType.ElementType : StType.Undefined;
        }

        /// <summary>
        /// Returns null when the instance name is not declared, its type names no template, or the
        /// template has no variable of that name.
        /// </summary>
        private static IVariable FunctionBlockVariable(ProgramEnvironment environment, string instanceName, string variableName)
        {
            var instance = environment.GetVariable(instanceName);
            var template = instance == null ? null : environment.GetFunctionBlockTemplate(instance.Type.Name);
            return template?.Variables.FirstOrDefault(item => string.Equals(item.Name, variableName, System.StringComparison.OrdinalIgnoreCase));
        }
    }
}
