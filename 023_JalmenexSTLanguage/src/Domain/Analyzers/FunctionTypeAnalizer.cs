/*
 * Reports errors for types that cannot be used in a function or function block signature, checking
 * two kinds of node. For a variable declaration section other than Local, each declaration whose
 * non-array type fails IsVariableTypeNotSupported gets one error. For a function statement, an
 * array return type gets one error, and otherwise an unsupported return type name gets one. Any
 * other node yields nothing, and errors are produced lazily as the caller enumerates them.
 */
using Jalmenex.STLanguage.Properties;
using Jalmenex.STLanguage.SyntaxTree;
using StParser;
using StParser.Statements;
using StParser.Types;
using System.Collections.Generic;
using System.Linq;

namespace Jalmenex.STLanguage.Domain.Analyzers
{
    /// <summary>
    /// Rejects the signatures of functions and function blocks whose declared types cannot be used.
    /// </summary>
    public class FunctionTypeAnalizer : IExpressionAnalizer
    {
        public IEnumerable<ProgramError> Analize(SyntaxNode node, ProgramEnvironment environment)
        {
            // Every declaration section except Local counts as part of the signature, so inputs,
            // outputs and the rest are all checked here.
            if (node.InnerNode is VariableStatement { Type: not DeclarationType.Local } pins)
            {
                // Array-typed declarations are filtered out before the type-name check, so they
                // produce no error on this path.
                foreach (var type in pins.Declarations.Select(item => item.TypeStatement).Where(item => item is not ArrayTypeStatement && IsVariableTypeNotSupported(item.Type)))
                    yield return new ProgramError(type, string.Format(Resources.ProgramError_VariableTypeIsNotSupportedInSignature, type.Type), environment.SourceFileId);
                // Returning here keeps a variable statement from falling through to the function
                // checks below.
                yield break;
            }

            if (node.InnerNode is not FunctionStatement functionInUse)
                yield break;

            // An array return type is reported on its own, and the type-name check is then skipped
            // for it.
            if (functionInUse.Type is ArrayTypeStatement)
            {
                yield return new ProgramError(functionInUse.Type, Resources.ProgramError_ArraysInSignatureAreNotSupported, environment.SourceFileId);
                yield break;
            }

            if (IsVariableTypeNotSupported(functionInUse.Type.Type))
            {
                string msg = string.Format(Resources.ProgramError_VariableTypeIsNotSupportedInSignature, functionInUse.Type.Type);
                yield return new ProgramError(functionInUse.Type, msg, environment.SourceFileId);
            }
        }

        /// <summary>
        /// Returns true when the name resolves to Undefined or Time, or to a type equivalent to
        /// DateTimeSince2000; every other resolved type is accepted.
        /// </summary>
        internal static bool IsVariableTypeNotSupported(string typeName)
        {
            var type = StType.TryGetDefaultTypes(typeName);

            if (type == StType.Undefined || type == StType.Time || type.AreEquivalent(StType.DateTimeSince2000))
                return true;

            return false;
        }
    }
}
