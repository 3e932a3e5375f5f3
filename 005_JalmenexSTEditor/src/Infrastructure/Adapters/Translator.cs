/*
 * Converts compiler results into STContext.Messages types: compiled networks, functions, function
 * block templates, their documentation and change events. ToFunction and ToFunctionBlock are the
 * two main paths. Both map pins through the type and pin helpers and build documentation from the
 * unit's inputs followed by its outputs. For function blocks, global variables are indexed by
 * name, so each input and output finds its slot, and sorted by index, so variables come out in
 * slot order. Default values are encoded as raw bytes by the expression encoder, which recurses
 * for NOT and array defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.STLanguage.Application.BoundaryObjects;
using Jalmenex.STLanguage.SourceModel;
using Jalmenex.STLanguage.Domain.Compilation;
using Jalmenex.STLanguage.Domain.Documentation;
using Jalmenex.STLanguage.Domain.SyntaxTree;
using Jalmenex.STLanguage.Domain.SyntaxTree.Symbols;
using StParser;
using StParser.Expressions;
using StParser.Types;
using STContext.Messages;
using STContext.Messages.Events;

namespace Jalmenex.STEditor.Infrastructure.Adapters
{
    class Translator
    {
        /// <summary>
        /// The source file id must be a GUID string or Guid.Parse throws. The emitted code, network
        /// number and stack size pass through unchanged.
        /// </summary>
        internal static CompiledProgramNetwork To(PCodeNetwork network)
        {
            return new CompiledProgramNetwork(Guid.Parse(network.SourceFile), network.Emit(), network.ProgramNetwork.Number, network.StackSize);
        }

        internal static UnitPinMetaData ToMetaData(UnitPin pin)
        {
            return new UnitPinMetaData(pin.Description);
        }

        internal static DataType To(StType type)
        {
            // Int maps to UINT, Real to REAL and Bool to BOOL. Any other type, arrays included,
            // yields Invalid, which is why array variables map their element type instead.
            return type == StType.Int ? DataType.UINT : (type == StType.Real ? DataType.REAL : (type == StType.Bool ? DataType.BOOL : DataType.Invalid));
        }

        internal static CompilationUnitUsage To(ISymbol symbol, string text)
        {
            // The column is shifted down by one, so a symbol at column 5 is reported at column 4.
            return new CompilationUnitUsage(Guid.Parse(symbol.ParentSourceFileId), symbol.Line, symbol.Column - 1, text, symbol.Length);
        }

        internal static Function ToFunction(FunctionData data)
        {
            var inputs = data.UnitData.Inputs.Select(ToInput).ToArray();
            // Single throws unless the unit has exactly one output, so a function with zero or
            // several outputs cannot be converted.
            var output = ToOutput(data.UnitData.Outputs.Single());

            var uniqueId = Guid.Parse(data.UnitData.SourceFileId);
            // Pins are inputs followed by outputs, so the name and description arrays in the
            // documentation line up index for index.
            var pins = data.UnitData.Inputs.Concat(data.UnitData.Outputs).ToArray();
            return new Function(uniqueId, inputs, output, data.UnitData.Name, To(data.UnitData.SourceFileId, data.Documentation, pins));
        }

        internal static STContext.Messages.FunctionBlockTemplate ToFunctionBlock(FunctionBlockData data)
        {
            // Each global variable is mapped to its name and slot index. Other variable kinds
            // become the default tuple and are dropped by the Where. ToDictionary throws on a
            // repeated name.
            var variableIndexes = data.UnitData.GlobalVariables
                                        .Select(item =>
                                        {
                                            switch (item)
                                            {
                                                case FunctionBlockTemplateVariable fbti:
                                                    return (fbti.Name, fbti.Index);
                                                case VariableAsFunctionBlockInstance nestedFb:
                                                    return (nestedFb.Name, nestedFb.Index);
                                                default:
                                                    return default;
                                            }
                                        })
                                        .Where(item => item != default)
                                        .ToDictionary(item => item.Name, item => item.Index);
            
            var uniqueId = Guid.Parse(data.UnitData.SourceFileId);
            var pins = data.UnitData.Inputs.Concat(data.UnitData.Outputs).ToArray();
            var doc = To(data.UnitData.SourceFileId, data.Documentation, pins.ToArray());
            // Inputs and outputs take their slot from the name map, so every pin must match a
            // global variable by name or GetVariableIndexByName throws.
            return new STContext.Messages.FunctionBlockTemplate(
                                                uniqueId, 
                                                data.UnitData.Inputs.Select(item => new FunctionBlockInput(To(item.Type), item.Name, GetVariableIndexByName(item.Name, variableIndexes), ToMetaData(item))), 
                                                GetOrderedVariables(data.UnitData.GlobalVariables).Select(To), 
                                                data.UnitData.Outputs.Select(item => new FunctionBlockOutput(To(item.Type), item.Name, GetVariableIndexByName( item.Name, variableIndexes))),
                                                data.UnitData.Name,
                                                doc);
        }

        internal static STContext.Messages.FunctionDocumentation To(string uniqueId, Jalmenex.STLanguage.Domain.Documentation.FunctionDocumentation documentation, IReadOnlyCollection<UnitPin> pins)
        {
            return new STContext.Messages.FunctionDocumentation(
                                                Guid.Parse(uniqueId),
                                                documentation.Description,
                                                documentation.Author,
                                                documentation.GroupName,
                                                documentation.OutputDescription,
                                                pins.Select(p => p.Name).ToArray(),
                                                pins.Select(p => p.Description).ToArray(),
                                                null
                                            );
        }

        internal static FunctionChangedEvent To(FunctionData d)
        {
            // Select is deferred, so ids are parsed, and a malformed id throws, only when the
            // event's consumer enumerates them. A null list gives null dependencies.
            var dependencies = d.InvokedFunctionChanges?.Select(Guid.Parse);
            return new FunctionChangedEvent(ToFunction(d), dependencies);
        }

        internal static FunctionBlockChangedEvent To(FunctionBlockData data)
        {
            // As with functions, parsing is deferred and a null id list gives null dependencies.
            var dependencies = data.InvokedSourceFileIds?.Select(Guid.Parse);
            return new FunctionBlockChangedEvent(ToFunctionBlock(data), dependencies);
        }

        internal static FunctionBlockDocumentation To(string sourceFileId, FunctionBlockTemplateDocumentation documentation, IReadOnlyCollection<UnitPin> pins)
        {
            return new FunctionBlockDocumentation(
                                                Guid.Parse(sourceFileId),
                                                documentation.Description,
                                                documentation.Author, 
                                                documentation.GroupName,
                                                pins.Select(p => p.Name).ToArray(),
                                                pins.Select(p => p.Description).ToArray(),
                                                null
                                                );
        }

        /// <summary>
        /// Pairs each variable with its slot index and sorts ascending; OrderBy is stable, so equal
        /// indexes keep their input order. A variable of any other kind throws
        /// NotSupportedException, but only once the result is enumerated.
        /// </summary>
        static IEnumerable<Jalmenex.STLanguage.Domain.SyntaxTree.Variable> GetOrderedVariables(IEnumerable<Jalmenex.STLanguage.Domain.SyntaxTree.Variable> variables)
        {
            return variables.Select(item =>
            {
                switch (item)
                {
                    case FunctionBlockTemplateVariable fbti:
                        return (fbti.Index, item);
                    case VariableAsFunctionBlockInstance nestedFb:
                        return (nestedFb.Index, item);
                    default:
                        throw new NotSupportedException();
                }
            })
            .OrderBy(item => item.Index)
            .Select(item => item.item);
        }

        static STContext.Messages.ArrayRange To(StParser.Types.ArrayRange range)
        {
            return new STContext.Messages.ArrayRange(range.Start, range.End);
        }

        static Input ToInput(UnitPin pin)
        {
            return new Input(To(pin.Type), pin.Name, ToMetaData(pin));
        }

        static Output ToOutput(UnitPin pin)
        {
            return new Output(To(pin.Type), pin.Name);
        }

        static STContext.Messages.Variable To(Jalmenex.STLanguage.Domain.SyntaxTree.Variable variable)
        {
            switch (variable)
            {
                // This case must stay above the plain template variable case, because a switch
                // takes the first match and that case would also catch array-typed variables.
                case FunctionBlockTemplateVariable stVar when variable.Type is ArrayType arrType:
                    return new VariableAsArray(To(arrType.ElementType), variable.Name, To(stVar.DefaultValue, variable.Type), arrType.Ranges.Select(To));
                case FunctionBlockTemplateVariable stVar:
                    return new STContext.Messages.Variable(To(variable.Type), variable.Name, To(stVar.DefaultValue, variable.Type));
                case VariableAsFunctionBlockInstance instance:
                    // A nested instance is typed as UINT and carries its block type name.
                    return new VaraibleAsFunctionBlockInstance(DataType.UINT, instance.Name, instance.Type.Name);
                case null:
                    throw new NotSupportedException();
                default:
                    // Variables of other kinds carry no default value.
                    return new STContext.Messages.Variable(To(variable.Type), variable.Name, null);
            }
        }

        /// <summary>
        /// Encodes a default-value expression as bytes in the machine's byte order. A null or
        /// invalid expression yields null, and an unhandled expression kind throws.
        /// </summary>
        internal static byte[] To(IExpression expression, StType variableType)
        {
            switch (expression)
            {
                case IntegerExpression intExp:
                    // For a Real variable an integer literal is stored as a single-precision
                    // float, so 3 becomes the four bytes of 3.0f. Otherwise the integer's own
                    // bytes are used.
                    return variableType == StType.Real ? BitConverter.GetBytes(Convert.ToSingle(intExp.Value)) :
                        (variableType == StType.Bool ? BitConverter.GetBytes(intExp.Value) : BitConverter.GetBytes(intExp.Value));
                case FloatExpression floatExp: 
                    return BitConverter.GetBytes(floatExp.Value);
                case BooleanExpression boolExp: 
                    // Booleans are widened to a 32-bit int, so TRUE is 1 in four bytes, which the
                    // NOT case can read back with ToInt32.
                    return BitConverter.GetBytes(boolExp.Value ? 1 : 0);
                case NotExpression notExp:
                    // The operand is encoded first and then inverted bit by bit, as compiled NOT does;
                    // a Bool keeps only the first bit, 1 or 0.
                    var operandBytes = To(notExp.Children.FirstOrDefault(), variableType);
                    // Example: NOT TRUE on a Bool reads 1, inverts it to -2 and masks with 1 to
                    // give 0, while NOT 5 on an Int gives -6 unmasked.
                    return operandBytes == null ? null : BitConverter.GetBytes(~BitConverter.ToInt32(operandBytes, 0) & (variableType == StType.Bool ? 1 : -1));
                case InvalidExpression _: 
                case null:
                    return null;
                case ArrayDefaultValueExpression arrayDefVal:
                    // Each element is encoded with the element type and the results are
                    // concatenated in order. The cast throws if the variable type is not an array
                    // type.
                    return arrayDefVal.DefaultExpressions.SelectMany(item => To(item, ((ArrayType)variableType).ElementType)).ToArray();
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Throws InvalidOperationException when the name has no global variable slot.
        /// </summary>
        static int GetVariableIndexByName(string name, Dictionary<string, int> variableIndexes)
        {
            if (!variableIndexes.TryGetValue(name, out var index))
            {
                throw new InvalidOperationException();
            }
            return index;
        }
    }
}
