/*
 * Compile picks the function or function-block statement at the root, builds a compiler for it and
 * sends its body through CompileStatement and CompileExpression, which append every instruction to
 * the one _operations collection in program order. Variable reads and some writes go through
 * CompileVariableInvokationService, which is handed this compiler three times and asks it back for
 * stack positions and array sizes. Stack operands add the collection's StackDelta to the offsets
 * held in _stackPositions, so they follow whatever has been pushed since entry. Jumps are emitted
 * with operand 0 against labels and patched by ResolveJumps, which must run only after the last
 * operation is added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.STLanguage.Backend;
using Jalmenex.STLanguage.Domain.Compilation.Operations;
using Jalmenex.STLanguage.Domain.SyntaxTree;
using Jalmenex.STLanguage.SyntaxTree;
using StParser;
using StParser.Assignment;
using StParser.Expressions;
using StParser.Statements;
using StParser.Types;

namespace Jalmenex.STLanguage.Domain.Compilation
{
    /// <summary>
    /// Turns one analysed function or function block into the operations of its network.
    /// A function is called with its result slot, its inputs in declaration order and the return
    /// address on the stack; it moves the return address under the inputs, keeps its locals above
    /// them, puts its value into the result slot and drops inputs and locals before it returns. A
    /// function block keeps all its variables in its instance. Every statement leaves the stack as
    /// it found it, so a stack position holds at every jump.
    /// </summary>
    internal sealed class UnitCompiler : IStackLocatedVariableRepository, IVariableArrayRangeRepository, INetworkLocatedFunctionBlockRepository
    {
        private readonly ProgramEnvironment _environment;
        private readonly IProgramNetworkRepository _networks;
        private readonly ProgramNetwork _network;
        private readonly CompileVariableInvokationService _variables;
        private readonly NetworkOperationsCollection _operations = new NetworkOperationsCollection();
        /// <summary>
        /// Analysed type of each parser node, keyed by the node object itself, so TypeOf finds a
        /// type only for the very expression instances held by the syntax tree.
        /// </summary>
        private readonly Dictionary<ISyntaxNode, StType> _types = new Dictionary<ISyntaxNode, StType>();
        /// <summary>
        /// Offsets of a function's inputs, locals and result slot, counted as stack depth at entry;
        /// names match case-insensitively. It stays empty for a function block, whose variables
        /// live in its instance.
        /// </summary>
        private readonly Dictionary<string, int> _stackPositions = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Jumps emitted with a zero operand, each waiting for its label's address in ResolveJumps.
        /// </summary>
        private readonly List<(ImmediateOperation Jump, Label Target)> _jumps = new List<(ImmediateOperation, Label)>();
        /// <summary>
        /// Innermost enclosing loop on top; EXIT and CONTINUE use it and are rejected while it is
        /// empty.
        /// </summary>
        private readonly Stack<(Label Continue, Label Exit)> _loops = new Stack<(Label, Label)>();
        /// <summary>
        /// Marked right before the epilogue, so RETURN still runs a function's cleanup.
        /// </summary>
        private readonly Label _return = new Label();

        private UnitCompiler(SyntaxNode root, ProgramEnvironment environment, IProgramNetworkRepository networks, ProgramNetwork network)
        {
            _environment = environment;
            _networks = networks;
            _network = network;
            // The compiler serves as the stack-position, array-range and block-network repository
            // for the service.
            _variables = new CompileVariableInvokationService(this, this, this);
            // Assigning through the indexer lets a repeated inner node keep the last type instead
            // of throwing.
            foreach (var node in root.DescendantsAndSelf())
            {
                _types[node.InnerNode] = node.Type;
            }
        }

        /// <summary>
        /// Throws CompilationException for what the machine has no operations for.
        /// </summary>
        public static PCodeNetwork Compile(string sourceFileId, SyntaxNode root, ProgramEnvironment environment, IProgramNetworkRepository networks)
        {
            var function = root.InnerNode as FunctionStatement;
            // Cast only when the root is not a function; any other root makes this cast throw
            // InvalidCastException.
            var block = (FunctionBlockStatement)(function == null ? root.InnerNode : null);
            // A unit whose name has no registered network cannot be compiled.
            var network = networks.GetByStatementName(function?.Name ?? block.Name) ?? throw new CompilationException();
            var compiler = new UnitCompiler(root, environment, networks, network);

            if (function != null)
                compiler.CompileFunction(function);
            else
                compiler.CompileFunctionBlock(block);

            // Runs last because forward labels, such as loop exits, are only marked after the
            // jumps to them.
            compiler.ResolveJumps();
            return new PCodeNetwork(sourceFileId, network, compiler._operations);
        }

        private void CompileFunction(FunctionStatement function)
        {
            var inputs = Names(function.InputVariables).Select(Variable).ToArray();
            var locals = Names(function.LocalVariables).Select(Variable).ToArray();
            var inputCells = inputs.Sum(Cells);
            var localCells = locals.Sum(Cells);

            // Inputs are numbered from the last one, which lies on top at entry, at depth 0.
            // Example: inputs a, b and locals x, then y ARRAY[0..2] give b 0, a 1, the return
            // address 2, the result slot 3, x -4 and y -3.
            var position = 0;
            foreach (var input in inputs.Reverse())
            {
                _stackPositions[input.Name] = position;
                position += Cells(input);
            }
            _stackPositions[function.Name] = inputCells + 1;
            // Locals get negative offsets starting at minus their total, so once MultiPush raises
            // StackDelta by localCells the first local sits on top; in the example x then lies at
            // depth 0 and y at 1 to 3.
            position = -localCells;
            foreach (var local in locals)
            {
                _stackPositions[local.Name] = position;
                position += Cells(local);
            }

            // Enter takes the input count, and MultiPush reserves every local cell, raising the
            // stack by localCells.
            Add(new PrefixOperation(OpCode.Enter, (ushort)inputCells, 0, function.Line));
            Add(new PrefixOperation(OpCode.MultiPush, (ushort)localCells, localCells, function.Line));
            foreach (var local in locals.Where(item => item.DefaultValue != null))
            {
                // An array default lists one expression per element; element i goes to the array's
                // offset plus i.
                var values = local.DefaultValue is ArrayDefaultValueExpression array ? array.DefaultExpressions.ToArray() : new[] { local.DefaultValue };
                for (var i = 0; i < values.Length; i++)
                {
                    CompileValue(values[i], local.Type is ArrayType arrayType ? arrayType.ElementType : local.Type);
                    // The value is still on top when the operand is computed. Example: for y[0] :=
                    // 1 the offset -3, plus 0, plus StackDelta 5 (4 local cells and the value)
                    // gives depth 2, below the value and x.
                    Add(new PrefixOperation(OpCode.SPut, (ushort)(_stackPositions[local.Name] + i + _operations.StackDelta), -1, local.DefaultValue.Line));
                }
            }

            CompileBody(function.Body);
            // RETURN jumps here, so the cleanup below runs on every exit path.
            Mark(_return);
            // Dropping inputs and locals leaves only the return address above the result slot for
            // RetFunc.
            Add(new PrefixOperation(OpCode.MultiDrop, (ushort)(localCells + inputCells), -(localCells + inputCells), function.Line));
            Add(new SimpleOperation(OpCode.RetFunc, 0, function.Line));
        }

        private void CompileFunctionBlock(FunctionBlockStatement functionBlock)
        {
            // No prologue or cleanup: a function block keeps no variables on the stack.
            CompileBody(functionBlock.Body);
            Mark(_return);
            Add(new SimpleOperation(OpCode.RetFb, 0, functionBlock.Line));
        }

        private void CompileBody(IEnumerable<IStatement> body)
        {
            foreach (var statement in body)
            {
                CompileStatement(statement);
            }
        }

        private void CompileStatement(IStatement statement)
        {
            switch (statement)
            {
                case AssignmentStatement assignment:
                    CompileAssignment(assignment);
                    break;
                case IfStatement ifStatement:
                    CompileIf(ifStatement);
                    break;
                case CaseOfStatement caseOf:
                    CompileCase(caseOf);
                    break;
                case ForStatement forStatement:
                    CompileFor(forStatement);
                    break;
                case WhileStatement whileStatement:
                    // CONTINUE returns to the condition check; EXIT and a false condition both
                    // leave through whileEnd.
                    var whileCondition = new Label();
                    var whileEnd = new Label();
                    Mark(whileCondition);
                    CompileExpression(whileStatement.Condition);
                    // JumpNot consumes the condition value, so the stack is level again inside the
                    // body.
                    Jump(OpCode.JumpNot, whileEnd, whileStatement.Line);
                    CompileLoopBody(whileStatement.Body, whileCondition, whileEnd);
                    Jump(OpCode.Goto, whileCondition, whileStatement.Line);
                    Mark(whileEnd);
                    break;
                case RepeatStatement repeat:
                    // The body runs first; JumpNot jumps back while the UNTIL condition is false
                    // and falls through once it is true. CONTINUE goes to the condition, not to
                    // the start.
                    var repeatStart = new Label();
                    var repeatCondition = new Label();
                    var repeatEnd = new Label();
                    Mark(repeatStart);
                    CompileLoopBody(repeat.Body, repeatCondition, repeatEnd);
                    Mark(repeatCondition);
                    CompileExpression(repeat.Condition);
                    Jump(OpCode.JumpNot, repeatStart, repeat.Line);
                    Mark(repeatEnd);
                    break;
                // Outside any loop these guards fail and the statement reaches the default, which
                // throws.
                case ExitStatement exit when _loops.Count > 0:
                    Jump(OpCode.Goto, _loops.Peek().Exit, exit.Line);
                    break;
                case ContinueStatement @continue when _loops.Count > 0:
                    Jump(OpCode.Goto, _loops.Peek().Continue, @continue.Line);
                    break;
                case ReturnStatement @return:
                    Jump(OpCode.Goto, _return, @return.Line);
                    break;
                case IdentifierInvocationStatement call:
                    CompileBlockCall(call);
                    break;
                // These emit nothing.
                case EmptyStatement _:
                case DocumentationLineStatement _:
                    break;
                default:
                    throw new CompilationException();
            }
        }

        private void CompileLoopBody(IEnumerable<IStatement> body, Label @continue, Label exit)
        {
            // Pushed only for the body, so EXIT in a nested loop targets that loop and the outer
            // labels come back after it.
            _loops.Push((@continue, exit));
            CompileBody(body);
            _loops.Pop();
        }

        private void CompileIf(IfStatement ifStatement)
        {
            var end = new Label();
            // The IF branch and each ELSIF are compiled the same way, in source order.
            var branches = new[] { (ifStatement.Condition, ifStatement.Body, ifStatement.Line) }
                .Concat(ifStatement.ElseIfStatements.Select(item => (item.Condition, item.Body, item.Line)));
            foreach (var (condition, body, line) in branches)
            {
                var next = new Label();
                CompileExpression(condition);
                // A false condition skips to the next branch test; a taken branch jumps past all
                // the rest, ELSE included.
                Jump(OpCode.JumpNot, next, line);
                CompileBody(body);
                Jump(OpCode.Goto, end, line);
                Mark(next);
            }
            if (ifStatement.ElseStatement != null)
            {
                CompileBody(ifStatement.ElseStatement.Body);
            }
            Mark(end);
        }

        /// <summary>
        /// The selector is read again for each label, so no value stays on the stack over a branch.
        /// </summary>
        private void CompileCase(CaseOfStatement caseOf)
        {
            var end = new Label();
            foreach (var branch in caseOf.Cases)
            {
                var next = new Label();
                // Counts this branch's labels so that each result after the first is ORed into the
                // one below it.
                var labels = 0;
                foreach (var label in branch.Expressions)
                {
                    // A range pushes selector >= low AND selector <= high, leaving one value in
                    // the end.
                    if (label is RangeExpression range)
                    {
                        CompileExpression(caseOf.Expression);
                        CompileExpression(range.Left);
                        Add(new SimpleOperation(OpCode.Ge, -1, range.Line));
                        CompileExpression(caseOf.Expression);
                        CompileExpression(range.Right);
                        Add(new SimpleOperation(OpCode.Le, -1, range.Line));
                        Add(new SimpleOperation(OpCode.And, -1, range.Line));
                    }
                    else
                    {
                        CompileExpression(caseOf.Expression);
                        CompileExpression(label);
                        Add(new SimpleOperation(OpCode.Eq, -1, label.Line));
                    }
                    // Example: for labels 1, 3..5 the stack holds (selector = 1), then the range
                    // result, and one Or leaves their combination for the branch test.
                    if (labels++ > 0)
                    {
                        Add(new SimpleOperation(OpCode.Or, -1, label.Line));
                    }
                }
                // Branches are tested in order and only the first match runs; ELSE runs when none
                // matched.
                Jump(OpCode.JumpNot, next, branch.Line);
                CompileBody(branch.Body);
                Jump(OpCode.Goto, end, branch.Line);
                Mark(next);
            }
            if (caseOf.ElseStatement != null)
            {
                CompileBody(caseOf.ElseStatement.Body);
            }
            Mark(end);
        }

        /// <summary>
        /// The bound and the step are read again on every pass.
        /// </summary>
        private void CompileFor(ForStatement forStatement)
        {
            // The counter must be a declared variable; it is read through the service and written
            // back with Store.
            var counter = Variable(forStatement.Initializer.Target.Identifier);
            var condition = new Label();
            var next = new Label();
            var end = new Label();

            CompileAssignment(forStatement.Initializer);
            Mark(condition);
            // The loop continues while counter <= TO; JumpNot leaves the loop as soon as the
            // comparison is false.
            _variables.Compile(counter, forStatement, _operations, _network);
            CompileExpression(forStatement.To);
            Add(new SimpleOperation(OpCode.Le, -1, forStatement.Line));
            Jump(OpCode.JumpNot, end, forStatement.Line);
            // CONTINUE jumps to next, so the counter is still stepped before the next test.
            CompileLoopBody(forStatement.Body, next, end);
            Mark(next);
            _variables.Compile(counter, forStatement, _operations, _network);
            // Without BY the step is 1.
            if (forStatement.By != null)
                CompileExpression(forStatement.By);
            else
                Add(Constant(1, forStatement.Line));
            Add(new SimpleOperation(OpCode.Add, -1, forStatement.Line));
            // Store refuses array and block-instance counters with CompilationException.
            Store(counter, forStatement);
            Jump(OpCode.Goto, condition, forStatement.Line);
            Mark(end);
        }

        /// <summary>
        /// The inputs are written into the instance, the block runs, and the outputs are read out.
        /// </summary>
        private void CompileBlockCall(IdentifierInvocationStatement call)
        {
            // Only a function-block instance can be called as a statement, and its type must have
            // a network.
            var instance = _environment.GetVariable(call.Identifier) as VariableAsFunctionBlockInstance ?? throw new CompilationException();
            var network = _networks.GetByStatementName(instance.Type.Name) ?? throw new CompilationException();

            foreach (var input in call.InputArguments)
            {
                CompileAssignment(input);
            }
            // Records that this network calls the block's network.
            _networks.StoreNetworkToCall(network, _network);
            _variables.CompileVariableAsFunctionBlockInstance(instance, call, _operations, network);
            // Outputs are copied only after the call has run.
            foreach (var output in call.OutputArguments)
            {
                CompileAssignment(output);
            }
        }

        private void CompileAssignment(AssignmentStatement assignment)
        {
            switch (assignment.Target)
            {
                // Value first, then Store takes it off the stack.
                case VariableAssignmentTarget target:
                    var variable = Variable(target.Identifier);
                    CompileValue(assignment.Expression, variable.Type);
                    Store(variable, assignment);
                    break;
                case ArrayAssignmentTarget target:
                    var array = Variable(target.Identifier);
                    // The index goes below the value; the save operations pop both, hence the
                    // movement of -2.
                    CompileIndex(array, target.IndexExpressions);
                    CompileValue(assignment.Expression, ((ArrayType)array.Type).ElementType);
                    var attribute = VariableAttribute.FromType(array.Type, VariableParameterTypes.Untyped);
                    // A block field is addressed by its index in the instance, a stack array by
                    // its base offset plus StackDelta; the element number comes from the index on
                    // the stack.
                    Add(array is FunctionBlockTemplateVariable field
                        ? new AttributedOperation(OpCode.RSaveI, attribute, (ushort)field.Index, -2, assignment.Line)
                        : new AttributedOperation(OpCode.RsPut, attribute, (ushort)(GetStackPosition(array.Name, _network) + _operations.StackDelta), -2, assignment.Line));
                    break;
                // Reads the whole word, sets one bit and writes the word back; PutBit takes word,
                // bit number and bit value and leaves one word.
                case BitAssignmentTarget target:
                    var word = Variable(target.Identifier);
                    _variables.Compile(word, assignment, _operations, _network);
                    Add(Constant(target.Bit.Value, assignment.Line));
                    CompileExpression(assignment.Expression);
                    Add(new SimpleOperation(OpCode.PutBit, -2, assignment.Line));
                    Store(word, assignment);
                    break;
                // The value comes first and the instance id above it; SaveIEx moves the stack by
                // -2, consuming both.
                case IdentifierVariableAccessByDotAssignmentTarget target:
                    var (instance, input) = BlockVariable(target.IdentifierNameBeforeDot, target.Identifier);
                    CompileValue(assignment.Expression, input.Type);
                    CompileVariableInvokationService.LoadFbInstanceId(instance, assignment, _operations);
                    Add(new AttributedOperation(OpCode.SaveIEx, VariableAttribute.FromType(input.Type, VariableParameterTypes.Untyped), (ushort)input.Index, -2, assignment.Line));
                    break;
                default:
                    throw new CompilationException();
            }
        }

        /// <summary>
        /// Takes the value on top of the stack into a single variable.
        /// </summary>
        private void Store(Variable variable, ICodeElement node)
        {
            switch (variable)
            {
                // Cases are tried in order: a non-array block field is saved by index; every other
                // block field, any instance and any array are refused; the rest are stack
                // variables.
                case FunctionBlockTemplateVariable field when !(field.Type is ArrayType):
                    Add(new AttributedOperation(OpCode.SaveI, VariableAttribute.FromType(field.Type, VariableParameterTypes.Untyped), (ushort)field.Index, -1, node.Line));
                    break;
                case FunctionBlockTemplateVariable _:
                case VariableAsFunctionBlockInstance _:
                case Variable _ when variable.Type is ArrayType:
                    throw new CompilationException();
                default:
                    // GetStackPosition throws for a name with no offset, which in a function block
                    // is every non-field variable.
                    Add(new PrefixOperation(OpCode.SPut, (ushort)(GetStackPosition(variable.Name, _network) + _operations.StackDelta), -1, node.Line));
                    break;
            }
        }

        /// <summary>
        /// Leaves the element's number from 0 in the whole array, the last range counting fastest.
        /// </summary>
        private void CompileIndex(Variable array, IEnumerable<IExpression> indexes)
        {
            // A variable without array type cannot be indexed.
            var ranges = (array.Type as ArrayType)?.Ranges ?? throw new CompilationException();
            var expressions = indexes.ToArray();
            for (var i = 0; i < expressions.Length; i++)
            {
                var line = expressions[i].Line;
                CompileExpression(expressions[i]);
                // Shifts each index so its range starts at 0; a zero start needs no subtraction.
                if (ranges[i].Start != 0)
                {
                    Add(Constant((uint)ranges[i].Start, line));
                    Add(new SimpleOperation(OpCode.Sub, -1, line));
                }
                // The stride is the product of the lengths of the later ranges, 1 for the last.
                // Example: ARRAY[1..3, 0..4] with a[2, 3] gives (2 - 1) * 5 + 3 = 8.
                var stride = ranges.Skip(i + 1).Aggregate(1, (length, range) => length * (range.End - range.Start + 1));
                if (stride != 1)
                {
                    Add(Constant((uint)stride, line));
                    Add(new SimpleOperation(OpCode.Mul, -1, line));
                }
                // From the second index on, the term is added to the sum below it, so one value
                // remains.
                if (i > 0)
                {
                    Add(new SimpleOperation(OpCode.Add, -1, line));
                }
            }
        }

        /// <summary>
        /// An integer literal given where a REAL is expected is written as a REAL.
        /// </summary>
        private void CompileValue(IExpression expression, StType expectedType)
        {
            // Example: 2 given for a REAL is loaded as the bit pattern of 2.0f, 0x40000000, not as
            // integer 2.
            if (expectedType == StType.Real && expression is IntegerExpression integer)
                Add(Constant(BitConverter.ToUInt32(BitConverter.GetBytes((float)integer.Value), 0), integer.Line));
            else
                CompileExpression(expression);
        }

        private void CompileExpression(IExpression expression)
        {
            var line = expression.Line;
            switch (expression)
            {
                // Every literal becomes one 32-bit StackLoad; REAL literals are loaded as their
                // float bit pattern.
                case IntegerExpression integer:
                    Add(Constant(integer.Value, line));
                    break;
                case FloatExpression real:
                    Add(Constant(BitConverter.ToUInt32(BitConverter.GetBytes(real.Value), 0), line));
                    break;
                case BooleanExpression boolean:
                    Add(Constant(boolean.Value ? 1u : 0u, line));
                    break;
                case TimeValueExpression time:
                    Add(Constant(time.Value, line));
                    break;
                case DateTimeValueExpression dateTime:
                    Add(Constant(dateTime.Value, line));
                    break;
                case GroupingExpression grouping:
                    CompileExpression(grouping.Expression);
                    break;
                // Reads go through the service, which picks the load for each kind of variable.
                case VariableExpression variable:
                    _variables.Compile(Variable(variable.Name), variable, _operations, _network);
                    break;
                case ArrayIndexInvocationExpression element:
                    // The element number is pushed first; the service then loads the element it
                    // selects.
                    CompileIndex(Variable(element.Name), element.InvocationExpressions);
                    _variables.CompileByArrayIndexExpression(element, _environment, _network, _operations);
                    break;
                case BitAccessExpression bit:
                    // Pushes the value, then the bit number; Extract takes both and leaves one
                    // value.
                    CompileExpression(bit.Expression);
                    Add(Constant(bit.Bit.Value, line));
                    Add(new SimpleOperation(OpCode.Extract, -1, line));
                    break;
                case IdentifierVariableAccessByDotExpression access:
                    var (instance, field) = BlockVariable(access.IdentifierNameBeforeDot, access.VariableName);
                    _variables.CompileFunctionBlockVariableOutside(instance, field, access, _operations);
                    break;
                case FunctionInvocationExpression invocation:
                    CompileInvocation(invocation);
                    break;
                case NotExpression not:
                    CompileExpression(not.Expression);
                    Add(new SimpleOperation(OpCode.Not, 0, line));
                    // TypeOf yields Undefined for a node without a recorded type, so FirstBit is
                    // added only when the operand is known to be BOOL.
                    if (TypeOf(not.Expression) == StType.Bool)
                        Add(new SimpleOperation(OpCode.FirstBit, 0, line));
                    break;
                case NegationExpression negation:
                    // Negation is 0 minus the operand; the constant 0 is also the bit pattern of
                    // REAL 0.0, so FSub works with it.
                    Add(Constant(0, line));
                    CompileExpression(negation.Expression);
                    Add(new SimpleOperation(TypeOf(negation.Expression) == StType.Real ? OpCode.FSub : OpCode.Sub, -1, line));
                    break;
                case PowerOfExpression power:
                    // Only the left operand's type decides: when it is not REAL, each operand is
                    // converted to float, raised with FPow, and the result converted back.
                    var realPower = TypeOf(power.Left) == StType.Real;
                    foreach (var operand in power.Children)
                    {
                        CompileExpression(operand);
                        if (!realPower)
                            Add(new SimpleOperation(OpCode.UlongToFloat, 0, line));
                    }
                    Add(new SimpleOperation(OpCode.FPow, -1, line));
                    if (!realPower)
                        Add(new SimpleOperation(OpCode.FloatToUlong, 0, line));
                    break;
                case BinaryExpression binary:
                    CompileExpression(binary.Left);
                    CompileExpression(binary.Right);
                    // Both operands are pushed before the type check; the left one decides between
                    // integer and REAL operations.
                    var isReal = TypeOf(binary.Left) == StType.Real;
                    foreach (var opCode in BinaryOperations(binary, isReal))
                    {
                        // StackLoad in the list stands for pushing 0, which must move the stack by
                        // +1 rather than -1.
                        Add(opCode == OpCode.StackLoad ? Constant(0, line) : new SimpleOperation(opCode, -1, line));
                    }
                    break;
                default:
                    throw new CompilationException();
            }
        }

        /// <summary>
        /// REAL operands have operations of their own; a REAL "not equal" is "equal" compared with 0.
        /// </summary>
        private static IEnumerable<OpCode> BinaryOperations(BinaryExpression binary, bool isReal)
        {
            switch (binary)
            {
                case AdditionExpression _: return new[] { isReal ? OpCode.FAdd : OpCode.Add };
                case SubtractionExpression _: return new[] { isReal ? OpCode.FSub : OpCode.Sub };
                case MultiplicationExpression _: return new[] { isReal ? OpCode.FMul : OpCode.Mul };
                case DivisionExpression _: return new[] { isReal ? OpCode.FDiv : OpCode.Div };
                // MOD matches only non-REAL operands.
                case ModuloExpression _ when !isReal: return new[] { OpCode.Mod };
                case AndExpression _: return new[] { OpCode.And };
                case OrExpression _: return new[] { OpCode.Or };
                case XorExpression _: return new[] { OpCode.Xor };
                case EqualityExpression _: return new[] { isReal ? OpCode.FEq : OpCode.Eq };
                // FEq leaves 1 for equal and 0 otherwise; pushing 0 and comparing with Eq turns
                // that into 0 and 1, the not-equal result.
                case NotEqualityExpression _: return isReal ? new[] { OpCode.FEq, OpCode.StackLoad, OpCode.Eq } : new[] { OpCode.NEq };
                case GreaterThanExpression _: return new[] { isReal ? OpCode.FGt : OpCode.Gt };
                case GreaterOrEqualsThanExpression _: return new[] { isReal ? OpCode.FGe : OpCode.Ge };
                case LesserThanExpression _: return new[] { isReal ? OpCode.FLt : OpCode.Lt };
                case LesserOrEqualsThanExpression _: return new[] { isReal ? OpCode.FLe : OpCode.Le };
                default: throw new CompilationException();
            }
        }

        /// <summary>
        /// A built-in function is its operations on the arguments; any other function is called in its
        /// network with a result slot under the arguments.
        /// </summary>
        private void CompileInvocation(FunctionInvocationExpression invocation)
        {
            // An unknown function name throws.
            var function = _environment.GetFunction(invocation.Name) ?? throw new CompilationException();
            if (PredefinedFunctionsManager.PredefinedFunctions.Contains(function))
            {
                foreach (var argument in invocation.Arguments)
                {
                    CompileExpression(argument);
                }
                foreach (var operation in PredefinedFunctionsManager.GetFunctionOperations(function))
                {
                    Add(operation);
                }
                return;
            }

            // A user function must be a Function with a network, and the argument count must match
            // the parameter count.
            var parameters = ((Function)function).Parameters.ToArray();
            var arguments = invocation.Arguments.ToArray();
            var network = _networks.GetByStatementName(invocation.Name) ?? throw new CompilationException();
            if (parameters.Length != arguments.Length)
                throw new CompilationException();

            // The 0 is the result slot, which stays under the arguments and is all the call leaves
            // behind.
            Add(Constant(0, invocation.Line));
            for (var i = 0; i < arguments.Length; i++)
            {
                // Each argument is compiled against its parameter's type, so an integer literal
                // passed as REAL is converted.
                CompileValue(arguments[i], parameters[i].Type);
            }
            _networks.StoreNetworkToCall(network, _network);
            // Movement is minus the parameter cells. Example: two INT parameters push three values
            // with the slot, the call takes two, and one result remains.
            Add(new ImmediateOperation(OpCode.Call, (uint)network.Number, -parameters.Sum(Cells), invocation.Line));
        }

        private (VariableAsFunctionBlockInstance Instance, FunctionBlockTemplateVariable Field) BlockVariable(string instanceName, string variableName)
        {
            // Fails when the name is not a block instance, its type has no template, or no field
            // of that name exists; field names match case-insensitively.
            var instance = _environment.GetVariable(instanceName) as VariableAsFunctionBlockInstance ?? throw new CompilationException();
            var field = _environment.GetFunctionBlockTemplate(instance.Type.Name)?.Variables
                .OfType<FunctionBlockTemplateVariable>()
                .FirstOrDefault(item => string.Equals(item.Name, variableName, StringComparison.OrdinalIgnoreCase));
            return (instance, field ?? throw new CompilationException());
        }

        /// <summary>
        /// An undeclared name, or one that is not a Variable, fails with the not-declared message.
        /// </summary>
        private Variable Variable(string name) => _environment.GetVariable(name) as Variable
            ?? throw new CompilationException(string.Format(Properties.Resources.ProgramError_VariableIsNotDeclared, name));

        private StType TypeOf(IExpression expression) => _types.TryGetValue(expression, out var type) ? type : StType.Undefined;

        /// <summary>
        /// Stack cells a variable takes: an array one per element, anything else one.
        /// </summary>
        private static int Cells(Variable variable) => variable.Type is ArrayType array ? array.GetLength() : 1;

        /// <summary>
        /// A missing declaration section gives no names.
        /// </summary>
        private static IEnumerable<string> Names(VariableStatement section) =>
            section?.Declarations.SelectMany(declaration => declaration.Variables).Select(variable => variable.Name) ?? Enumerable.Empty<string>();

        /// <summary>
        /// A constant pushes one value.
        /// </summary>
        private static Operation Constant(uint value, int line) => new ImmediateOperation(OpCode.StackLoad, value, 1, line);

        private void Add(Operation operation) => _operations.Add(operation);

        private void Jump(OpCode opCode, Label target, int line)
        {
            // JumpNot pops its condition and Goto moves nothing; the operand stays 0 until
            // ResolveJumps.
            var jump = new ImmediateOperation(opCode, 0, opCode == OpCode.JumpNot ? -1 : 0, line);
            Add(jump);
            _jumps.Add((jump, target));
        }

        /// <summary>
        /// The label points at the next operation to be added, which may lie past the last one.
        /// </summary>
        private void Mark(Label label) => label.Index = _operations.Count();

        /// <summary>
        /// A jump's target is the byte address of the operation its label was marked before; the
        /// machine reads it from the high word of the operand.
        /// </summary>
        private void ResolveJumps()
        {
            // addresses[k] is the byte offset of operation k, each word counting 2 bytes; the
            // extra last entry is the end of the code, so a label marked after the final operation
            // resolves. Example: operations of 2 and 1 words give 0, 4, 6.
            var addresses = new List<int> { 0 };
            foreach (var operation in _operations)
            {
                addresses.Add(addresses[addresses.Count - 1] + operation.Emit().Count() * 2);
            }
            foreach (var (jump, target) in _jumps)
            {
                // Example: a target at byte 6 gives the operand 0x00060000.
                jump.Operand = (uint)addresses[target.Index] << 16;
            }
        }

        /// <summary>
        /// The network argument is not used: only this unit's offsets are known.
        /// </summary>
        public int GetStackPosition(string variableName, ProgramNetwork programNetwork) =>
            _stackPositions.TryGetValue(variableName, out var position) ? position : throw new CompilationException();

        /// <summary>
        /// True only for a declared variable of array type; an unknown name gives false.
        /// </summary>
        public bool ContainsByVariableName(string variableName, ProgramNetwork programNetwork) =>
            _environment.GetVariable(variableName)?.Type is ArrayType;

        /// <summary>
        /// Expects the name to be a declared array.
        /// </summary>
        public int GetArraySizeByVariableName(string variableName, ProgramNetwork programNetwork) =>
            ((ArrayType)_environment.GetVariable(variableName).Type).GetLength();

        /// <summary>
        /// Position in _operations that a jump goes to, set by Mark.
        /// </summary>
        private sealed class Label
        {
            public int Index { get; set; }
        }
    }
}
