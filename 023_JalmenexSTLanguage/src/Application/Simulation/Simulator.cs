/*
 * Runs compiled p-code for one network at a time on a stack machine whose every slot is a 32-bit
 * word. SimulateFunction and SimulateFunctionBlock build the initial stack and hand it to
 * RunSingleNetwork, which resets all state and calls StepPCode repeatedly until an instruction
 * reports Completed or the step budget runs out. StepPCode reads the 16-bit code at
 * _programCounter in the current network and sends it to a handler. Each handler pops and pushes
 * _stack, then advances or redirects the program counter. Call and return handlers switch networks
 * through _networksStack, and function block instance ids on _functionBlockInstancesStack pick
 * which instance's variables the load and save handlers read from the repository.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.STLanguage.Domain.Compilation;
using Jalmenex.STLanguage.Domain.Compilation.Operations;
using Jalmenex.STLanguage.Domain.Simulation;
using Jalmenex.STLanguage.Properties;
using Jalmenex.STLanguage.Simulation.Application;
using StParser.Parsers;
using StParser.Types;
using StParser.Tokens.Parts;

namespace Jalmenex.STLanguage.Application.Simulation
{
    partial class Simulator
    {
        /// <summary>
        /// Byte offset of the next code word inside the current network; plain instructions advance
        /// it by 2, instructions with an inline operand by 6, jumps and calls overwrite it.
        /// </summary>
        uint _programCounter;
        /// <summary>
        /// Network whose code is being executed; it always equals the top of _networksStack once a
        /// call or return has finished.
        /// </summary>
        int _networkPointer;
        /// <summary>
        /// Step budget passed by both entry methods; exceeding it is reported as an infinite loop
        /// in the running unit.
        /// </summary>
        private const int MaxSimulationStepsPerNetwork = 1000000;
        /// <summary>
        /// Word pushed on top of the initial stack by both entry methods before the entry network
        /// starts.
        /// </summary>
        private const uint CallAdress = 0xFEFEFEFE;
        private readonly CompiledProgramCode _code;
        private readonly IReadOnlyDictionary<int, string> _networkToUnitName;
        private readonly ISimulationVariableRepository _simulationVariableRepo;
        /// <summary>
        /// Largest _stack count seen at the start of any step in the current run; RunSingleNetwork
        /// resets it to 0.
        /// </summary>
        public int MaxSP { get; private set; }
        /// <summary>
        /// Operand stack, replaced wholesale by the caller's stack in RunSingleNetwork and rebuilt
        /// by StackStack, so other code must not keep a reference to an old instance.
        /// </summary>
        Stack<uint> _stack = new Stack<uint>();
        /// <summary>
        /// Size of one stack word in bytes; array values are padded to a multiple of this before
        /// being split into words.
        /// </summary>
        private const int NeededBytesCountToBitConverter = 4;
        /// <summary>
        /// Networks entered by Call, with the entry network at the bottom; returns pop it to find
        /// the caller, and error reports use its top.
        /// </summary>
        private readonly Stack<int> _networksStack = new Stack<int>();
        /// <summary>
        /// Number of calls made during this run that have not yet returned; a return seen at depth
        /// 0 ends the run.
        /// </summary>
        private int _callDepth;
        /// <summary>
        /// Function block instance ids, innermost on top; LoadI, SaveI, RLoadI and RSaveI address
        /// variables of the top instance.
        /// </summary>
        private readonly Stack<int> _functionBlockInstancesStack = new Stack<int>();
        /// <summary>
        /// CallFunctionBlock refuses to push a ninth instance id, and this count includes the id
        /// seeded by SimulateFunctionBlock.
        /// </summary>
        private const int FunctionBlockCallingStackMaxDepth = 8;
        private const int InstructionSize = 2;
        /// <summary>
        /// Opcode word followed by a 32-bit inline operand, as read by JumpNot, Goto and StackLoad;
        /// Call also steps over 6 bytes.
        /// </summary>
        private const int CallInstructionSize = 6;

        /// <summary>
        /// Stores the compiled code, the network-to-unit-name map used in error messages, and the
        /// repository holding function block variables; nothing runs until an entry method is
        /// called.
        /// </summary>
        public Simulator(CompiledProgramCode programCode, IReadOnlyDictionary<int, String> networkToUnitName, ISimulationVariableRepository simulationVariableRepo)
        {
            _code = programCode;
            _networkToUnitName = networkToUnitName;
            _simulationVariableRepo = simulationVariableRepo;
        }

        /// <summary>
        /// Removes and returns the top word of the current operand stack; throws if it is empty, as
        /// Stack.Pop does.
        /// </summary>
        internal uint PopFromStack()
        {
            return _stack.Pop();
        }

        /// <summary>
        /// Removes and returns the innermost function block instance id.
        /// </summary>
        internal int PopFromFbInstancesStack()
        {
            return _functionBlockInstancesStack.Pop();
        }

        /// <summary>
        /// The stack bytes must hold at least two 4-byte words. The first word goes to the bottom,
        /// the remaining words are pushed from last to second, and CallAdress goes on top. With
        /// words w0, w1, w2 the stack reads, top to bottom, CallAdress, w1, w2, w0. After the run,
        /// the word left on top is returned as 4 bytes in BitConverter byte order.
        /// </summary>
        public byte[] SimulateFunction(int networkNumber, byte[] stack, uint currentTime, DateTime currentDateTime)
        {
            Stack<uint> callingStack = new Stack<uint>();

            if (stack.Length % 4 != 0 || stack.Length < 8)
            {
                throw new ArgumentException(Resources.SimulationError_StackCorruption);
            }

            // The first word is pushed first, so it ends at the bottom beneath all the others.
            callingStack.Push(BitConverter.ToUInt32(stack, 0));
            // Walking backwards from the last word leaves the second word (offset 4) nearest the
            // top of the stack.
            for (var i = stack.Length - 4; i >= 4; i = i - 4)
            {
                callingStack.Push(BitConverter.ToUInt32(stack, i));
            }
            callingStack.Push(CallAdress);

            RunSingleNetwork(networkNumber, MaxSimulationStepsPerNetwork, callingStack, currentTime, currentDateTime);

            // A completing return has already popped one word, and End pops none, so this is
            // whatever the code left on top.
            return BitConverter.GetBytes(_stack.Pop());
        }

        /// <summary>
        /// The stack starts with only CallAdress, and the instance stack is reset to the given
        /// instance, so the network's instance-relative loads and saves resolve to that instance.
        /// </summary>
        public void SimulateFunctionBlock(int networkNumber, int functionBlockInstanceId, uint currentTime, DateTime currentDateTime)
        {
            Stack<uint> callingStack = new Stack<uint>();

            callingStack.Push(CallAdress);
            _functionBlockInstancesStack.Clear();
            _functionBlockInstancesStack.Push(functionBlockInstanceId);

            RunSingleNetwork(networkNumber, MaxSimulationStepsPerNetwork, callingStack, currentTime, currentDateTime);
        }

        /// <summary>
        /// Throws when the network was never compiled. Otherwise it adopts callingStack as the
        /// operand stack itself, not a copy, clears the call bookkeeping and starts at offset 0.
        /// Because the loop test is post-decrement, maxSteps = 0 still allows one step beyond the
        /// first, so up to maxSteps + 1 steps run before the infinite-loop exception names the unit
        /// on top of _networksStack.
        /// </summary>
        public void RunSingleNetwork(int networkNumber, int maxSteps, Stack<uint> callingStack, uint currentTime, DateTime currentDateTime)
        {
            if (!_code.HasNetwork(networkNumber))
            {
                throw new SimulationException(
                    Resources.SimulationError_NetworkHasNotBeenCompiled.Format(networkNumber), networkNumber);
            }

            _networkPointer = networkNumber;
            // From here on, pushes and pops by handlers are visible to the caller through
            // callingStack, until StackStack replaces _stack.
            _stack = callingStack;
            MaxSP = 0;
            _callDepth = 0;
            _networksStack.Clear();
            _networksStack.Push(networkNumber);
            _programCounter = 0;

            do
            {                
                SimulationResult result = StepPCode(currentTime, currentDateTime);
                if (result == SimulationResult.Completed)
                {
                    return;
                }
            }
            while (maxSteps-- != 0);

            throw new SimulationException(
                Resources.SimulationError_InfiniteLoop.Format(GetCurrentUnitName()), _networksStack.Peek());
        }

        /// <summary>
        /// Stops the run at once without touching the stack or the call bookkeeping.
        /// </summary>
        SimulationResult End()
        {
            return SimulationResult.Completed;
        }

        /// <summary>
        /// Pops the return address that Call pushed, so that word must be on top again when this
        /// runs; it then drops the callee from _networksStack and resumes in the caller.
        /// </summary>
        SimulationResult ReturnFromFunction()
        {
            CheckForStackCorruption();
            _programCounter = _stack.Pop();
            _networksStack.Pop();
            _networkPointer = _networksStack.Peek();
            return SimulationResult.InProgress;
        }

        /// <summary>
        /// Same as ReturnFromFunction, and also drops the instance id that CallFunctionBlock
        /// pushed, so later instance-relative access returns to the caller's instance.
        /// </summary>
        SimulationResult ReturnFromFunctionBlock()
        {
            CheckForStackCorruption();
            _programCounter = _stack.Pop();
            _networksStack.Pop();
            _networkPointer = _networksStack.Peek();

            _functionBlockInstancesStack.Pop();
            return SimulationResult.InProgress;
        }

        SimulationResult Drop()
        {
            CheckForStackCorruption();
            // remove the extra elt in the stack
            _stack.Pop();
            // Drop has no inline operand, so only the 2-byte opcode is stepped over.
            _programCounter += 2;

            return SimulationResult.InProgress;
        }

        /// <summary>
        /// Needs at least one word; the copy is pushed, so the stack grows by one.
        /// </summary>
        SimulationResult Dup()
        {
            CheckForStackCorruption();

            var a = _stack.Pop();
            _stack.Push(a);
            _stack.Push(a);

            _programCounter += 2;

            return SimulationResult.InProgress;
        }

        SimulationResult Swap()
        {
            // The argument 1 demands at least two words.
            CheckForStackCorruption(1);

            var a = _stack.Pop();
            var b = _stack.Pop();

            _stack.Push(a);
            _stack.Push(b);

            _programCounter += 2;
            return SimulationResult.InProgress;
        }

        /// <summary>
        /// Pops the condition; any nonzero word counts as true. On zero, the upper 16 bits of the
        /// 32-bit operand at _programCounter + 2 become the new byte offset within the same
        /// network. On nonzero, execution continues after the 6-byte instruction.
        /// </summary>
        SimulationResult JumpNot()
        {
            CheckForStackCorruption();            
            bool processedBool = Convert.ToBoolean(_stack.Pop());
            if (!processedBool)
            {
                var value = _code.GetCode32(_programCounter + 2, _networkPointer);
                _programCounter = (value >> 16) & 0xffff;                
            }
            else
            {
                _programCounter += CallInstructionSize;
            }

            return SimulationResult.InProgress;
        }

        /// <summary>
        /// Unconditional form of JumpNot: same operand layout, no stack access, and the target
        /// stays in the current network.
        /// </summary>
        SimulationResult Goto()
        {
            var value = _code.GetCode32(_programCounter + 2, _networkPointer);
            _programCounter = (value >> 16) & 0xffff;

            return SimulationResult.InProgress;
        }

        /// <summary>
        /// Pushes the return address just past the 6-byte instruction, then switches to the network
        /// named by the 16-bit word at _programCounter + 2, starting at offset 0. _callDepth is not
        /// changed here; the StepPCode wrappers do that.
        /// </summary>
        SimulationResult Call()
        {
            _stack.Push(_programCounter + CallInstructionSize);
            var value = _code.GetCode(_programCounter + 2, _networkPointer);
            _programCounter = 0;
            _networkPointer = value;
            _networksStack.Push(value);        
            return SimulationResult.InProgress;
        }

        /// <summary>
        /// Pops the instance id from the top of the stack before Call pushes the return address. If
        /// the instance stack already holds FunctionBlockCallingStackMaxDepth ids, it throws
        /// instead of entering.
        /// </summary>
        SimulationResult CallFunctionBlock()
        {
            var nodeInstanceId = (int) _stack.Pop();

            if (_functionBlockInstancesStack.Count == FunctionBlockCallingStackMaxDepth)
            {
                throw new SimulationException(Resources.FbInvocationNestingExceededAllowedValues.Format(GetCurrentUnitName()), _networksStack.Peek());
            }

            _functionBlockInstancesStack.Push(nodeInstanceId);

            return Call();
        }

        /// <summary>
        /// Moves the top word down beneath the next frameSize words and keeps their order. For
        /// example, with frameSize 2, top-to-bottom [r, a, b, c] becomes [a, b, r, c]. Like the
        /// other frame instructions, its operand sits in the code word just before the opcode,
        /// which StepPCode has already stepped over. With frameSize 0 the stack is left unchanged.
        /// </summary>
        SimulationResult Enter()
        {
            ushort frameSize = _code.GetCode(_programCounter - 2, _networkPointer);

            CheckForStackCorruption();

            var swapStack = new Stack<uint>();

            if (frameSize != 0)
            {
                // After a Call, the top word is the return address, so this tucks it beneath
                // frameSize words.
                var lastElt = _stack.Pop();
                for (ushort i = 0; i < frameSize; i++)
                {
                    swapStack.Push(_stack.Pop());
                }
                // Pushing the saved word first puts it under the words restored from swapStack,
                // which come back in their original order.
                _stack.Push(lastElt);
                for (ushort i = 0; i < frameSize; i++)
                {
                    _stack.Push(swapStack.Pop());
                }
            }
            _programCounter += 2;
            return SimulationResult.InProgress;
        }

        /// <summary>
        /// Inverse of Enter: the word frameSize places below the top is lifted onto the top. With
        /// frameSize 2, [a, b, r, c] becomes [r, a, b, c], which puts a return address back in the
        /// place where ReturnFromFunction pops it.
        /// </summary>
        SimulationResult Exit()
        {
            ushort frameSize = _code.GetCode(_programCounter - 2, _networkPointer);


            if (frameSize != 0)
            {
                // Requires at least two words when a frame is present.
                CheckForStackCorruption(1);

                var swapStack = new Stack<uint>();

                for (int i = 0; i < frameSize; i++)
                {
                    swapStack.Push(_stack.Pop());
                }

                var lastElt = _stack.Pop();

                for (int i = 0; i < frameSize; i++)
                {
                    _stack.Push(swapStack.Pop());
                }

                _stack.Push(lastElt);
            }

            _programCounter += 2;
            return SimulationResult.InProgress;
        }

        /// <summary>
        /// Pushes the 32-bit immediate that follows the opcode and skips the whole 6-byte
        /// instruction.
        /// </summary>
        SimulationResult StackLoad()
        {
            // put into stack value that updates from code.
            _stack.Push(_code.GetCode32(_programCounter + 2, _networkPointer));
            _programCounter += CallInstructionSize;
            return SimulationResult.InProgress;
        }

        /// <summary>
        /// Pops the top word and writes it into the slot n words below it, where n is the operand
        /// before the opcode. With n = 2, [v, a, b, c] becomes [a, v, c], because b is overwritten
        /// and a stays above. With n = 0 the stack is not touched.
        /// </summary>
        SimulationResult SPut()
        {
            var swapStack = new Stack<uint>();
            var stackPointer = _code.GetCode(_programCounter - 2, _networkPointer);
            if (stackPointer != 0)
            {
                // Needs n + 1 words: the value plus the n words it reaches past.
                CheckForStackCorruption(stackPointer);

                var lastElt = _stack.Pop();
                for (int i = 0; i < stackPointer; i++)
                {
                    swapStack.Push(_stack.Pop());
                }
                _stack.Push(lastElt);
                // The deepest word popped into swapStack is the one being overwritten, so it is
                // thrown away and only n - 1 words are restored.
                swapStack.Pop();
                for (int i = 0; i < (stackPointer - 1); i++)
                {
                    _stack.Push(swapStack.Pop());
                }

            }
            _programCounter += 2;
            return SimulationResult.InProgress;
        }

        /// <summary>
        /// Reads three operands placed before the opcode: the source index, the destination index
        /// and a word count. Indexes count from the top of the stack, with 0 the top. It copies
        /// size words upward in index order, then rebuilds the stack. An index past the stack depth
        /// is reported as stack corruption.
        /// </summary>
        SimulationResult StackStack()
        {
            var frameFrom = _code.GetCode(_programCounter - 6, _networkPointer);
            var frameTo = _code.GetCode(_programCounter - 4, _networkPointer);
            var size = _code.GetCode(_programCounter - 2, _networkPointer);
            // ToArray lists the top first, which is why indexes here count from the top.
            var reversedStackContent = _stack.ToArray();
            try
            {
                for (var i = 0; i < size; i++)
                {
                    reversedStackContent[frameTo + i] = reversedStackContent[frameFrom + i];
                }
            }
            catch (Exception)
            {
                _programCounter += 2;
                throw new SimulationException(Resources.SimulationError_StackCorruption, _networksStack.Peek());
            }

            // The Stack constructor pushes in enumeration order, so reversing to bottom-first
            // rebuilds the original top-to-bottom order.
            Array.Reverse(reversedStackContent);
            _stack = new Stack<uint>(reversedStackContent);

            _programCounter += 2;
            return SimulationResult.InProgress;
        }

        /// <summary>
        /// Pops an index and pushes a copy of the word at position frame + index - 1 from the top,
        /// where 0 is the top. The size bound is the upper 16 bits of the 32-bit operand at
        /// _programCounter - 6. It throws when the index is at least that size, or when frame +
        /// index is 0, which would give position -1. For example, frame 3 and index 1 copy the word
        /// at position 3.
        /// </summary>
        SimulationResult RsGet()
        {
            var baseAndSize = _code.GetCode32(_programCounter - 6, _networkPointer);
            ushort frame = _code.GetCode(_programCounter - 2, _networkPointer);
            uint top = _stack.Pop();
            var size = ((baseAndSize >> 16) & 0xffff);

            if (top >= size || (frame + top) == 0)
            {
                throw new SimulationException(Resources.SimulationError_ArrayIndexOutOfRange.Format(GetCurrentUnitName()), _networksStack.Peek());
            }

            _stack.Push(_stack.ToArray()[Convert.ToInt32(frame + top - 1)]);
            _programCounter += 2;
            return SimulationResult.InProgress;
        }

        /// <summary>
        /// Pops the value, then the index, and overwrites the word at position frame + index - 2
        /// below them, where 0 is the top. The words above that slot are moved aside and put back.
        /// It throws when frame + index is below 2, or when the index is past the size from
        /// VariableAttribute.GetArraySize. For example, frame 3 and index 1 replace the third word
        /// from the top.
        /// </summary>
        SimulationResult RsPut()
        {
            var swapStack = new Stack<uint>();
            var putValue = _stack.Pop();
            var indexValue = _stack.Pop();
            var offsetAndSize = _code.GetCode32(_programCounter - 6, _networkPointer);
            var frame =
                _code.GetCode(_programCounter - 2, _networkPointer);

            var frameSize = VariableAttribute.GetArraySize(offsetAndSize);
            var lowLimit = frame;
            var highLimit = frameSize - 1;
            if ((lowLimit + indexValue) < 2 || (indexValue) > highLimit)
            {
                throw new SimulationException(Resources.SimulationError_ArrayIndexOutOfRange, _networksStack.Peek());
            }
            var j = Convert.ToInt32(frame + indexValue - 2);

            for (int i = 0; i < j; i++)
            {
                swapStack.Push(_stack.Pop());
            }
            // удаляем элемент за которым обращается RSPUT
            _stack.Pop();
            _stack.Push(putValue);

            for (int i = 0; i < j; i++)
            {
                _stack.Push(swapStack.Pop());
            }

            _programCounter += 2;
            return SimulationResult.InProgress;
        }

        /// <summary>
        /// Pushes a copy of the word at the operand's position from the top (0 duplicates the top);
        /// the index is not checked against the stack depth.
        /// </summary>
        SimulationResult SGet()
        {
            var index = _code.GetCode(_programCounter - 2, _networkPointer);
            var curValue = _stack.ToArray()[index];
            _stack.Push(curValue);
            _programCounter += 2;
            return SimulationResult.InProgress;
        }

        /// <summary>
        /// Reserves operand-many zero words, for example space for locals; a count of 0 pushes
        /// nothing.
        /// </summary>
        SimulationResult MultiPush()
        {
            var quantity = _code.GetCode(_programCounter - 2, _networkPointer);

            for (var i = 0; i < quantity; i++)
            {
                _stack.Push(0);
            }

            _programCounter += 2;
            return SimulationResult.InProgress;
        }

        /// <summary>
        /// Discards operand-many words; Stack.Pop throws if fewer are present.
        /// </summary>
        SimulationResult MultiDrop()
        {
            var quantity = _code.GetCode(_programCounter - 2, _networkPointer);

            for (var i = 0; i < quantity; i++)
            {
                _stack.Pop();
            }

            _programCounter += 2;
            return SimulationResult.InProgress;
        }

        /// <summary>
        /// Pops the top word, the one below it, and then the condition; it pushes the top word when
        /// the condition is nonzero, otherwise the second. For example, [7, 5, 1] gives 7, and [7,
        /// 5, 0] gives 5.
        /// </summary>
        SimulationResult Sel()
        {
            CheckForStackCorruption(2);

            var end = _stack.Pop();
            var start = _stack.Pop();
            var condition = Convert.ToBoolean(_stack.Pop());
            if (condition)
            {
                _stack.Push(end);
            }
            else
            {
                _stack.Push(start);
            }

            _programCounter += 2;
            return SimulationResult.InProgress;
        }

        /// <summary>
        /// The top word is the right operand and the word beneath it is the left one, so code must
        /// push operands in source order. The result replaces both words.
        /// </summary>
        SimulationResult UintMathOperation(Func<uint, uint, uint> operation)
        {
            CheckForStackCorruption(1);

            var right = _stack.Pop();
            var left = _stack.Pop();
            uint result = operation.Invoke(left, right);

            _stack.Push(result);
            _programCounter += 2;
            return SimulationResult.InProgress;
        }

        SimulationResult Add()
        {
            // Plain uint arithmetic, so in the default unchecked context results wrap modulo 2^32:
            // 1 - 2 gives 4294967295.
            return UintMathOperation((left, right) => left + right);
        }

        SimulationResult Sub()
        {
            return UintMathOperation((left, right) => left - right);
        }

        SimulationResult Mul()
        {
            return UintMathOperation((left, right) => left * right);
        }

        SimulationResult Div()
        {
            // Division by zero yields 0 instead of throwing; Mod below does the same.
            return UintMathOperation((left, right) => right != 0 ? left / right : 0);
        }

        SimulationResult Mod()
        {
            return UintMathOperation((left, right) => right != 0 ? left % right : 0);
        }

        /// <summary>
        /// Bitwise complement of the whole word, not a logical NOT: 1 becomes 0xFFFFFFFE.
        /// </summary>
        SimulationResult Not()
        {
            CheckForStackCorruption();
            _stack.Push(Convert.ToUInt32(~_stack.Pop()));
            _programCounter += 2;
            return SimulationResult.InProgress;
        }

        /// <summary>
        /// Keeps only bit 0, so 6 gives 0 and 7 gives 1.
        /// </summary>
        SimulationResult FirstBit()
        {
            CheckForStackCorruption();
            _stack.Push(_stack.Pop() & 1);
            _programCounter += 2;
            return SimulationResult.InProgress;
        }

        /// <summary>
        /// Normalises any word to 0 or 1: 0 stays 0, and every nonzero value becomes 1.
        /// </summary>
        SimulationResult ToBit()
        {
            CheckForStackCorruption();
            _stack.Push(Convert.ToUInt32(_stack.Pop() != 0));
            _programCounter += 2;
            return SimulationResult.InProgress;
        }

        /// <summary>
        /// Operands are any-nonzero truthiness and the result is 0 or 1. Both words are popped
        /// before the delegate runs, so And and Or never skip an operand.
        /// </summary>
        SimulationResult BooleanOperation(Func<bool, bool, bool> operation)
        {
            CheckForStackCorruption(1);

            var right = Convert.ToBoolean(_stack.Pop());
            var left = Convert.ToBoolean(_stack.Pop());

            _stack.Push(Convert.ToUInt32(operation(left, right)));

            _programCounter += 2;
            return SimulationResult.InProgress;
        }

        SimulationResult Or()
        {
            return BooleanOperation((left, right) => left || right);
        }

        SimulationResult And()
        {
            return BooleanOperation((left, right) => left && right);
        }

        SimulationResult Xor()
        {
            return BooleanOperation((left, right) => left ^ right);
        }

        /// <summary>
        /// Compares as unsigned, so 0xFFFFFFFF counts as greater than 1; pushes 1 or 0.
        /// </summary>
        SimulationResult UintComparsionOperation(Func<uint, uint, bool> operation)
        {
            CheckForStackCorruption(1);

            var right = _stack.Pop();
            var left = _stack.Pop();

            _stack.Push(Convert.ToUInt32(operation(left, right)));

            _programCounter += 2;
            return SimulationResult.InProgress;
        }

        SimulationResult Eq()
        {
            return UintComparsionOperation((left, right) => left == right);
        }

        SimulationResult Gt()
        {
            return UintComparsionOperation((left, right) => left > right);
        }

        SimulationResult Ge()
        {
            return UintComparsionOperation((left, right) => left >= right);
        }

        SimulationResult Lt()
        {
            return UintComparsionOperation((left, right) => left < right);
        }

        SimulationResult Le()
        {
            return UintComparsionOperation((left, right) => left <= right);
        }

        SimulationResult Neq()
        {
            return UintComparsionOperation((left, right) => !(left == right));
        }

        /// <summary>
        /// Numeric conversion from the unsigned value to float, stored as float bits: 3 becomes the
        /// bit pattern of 3.0f. Values above 2^24 can lose low digits, for example 16777217 becomes
        /// 16777216.
        /// </summary>
        SimulationResult UIntToFloat()
        {
            CheckForStackCorruption();

            _stack.Push(RealToUInt(Convert.ToSingle(_stack.Pop())));

            _programCounter += 2;
            return SimulationResult.InProgress;
        }

        /// <summary>
        /// Reads float bits and converts the number. Negatives give 0, fractions are truncated
        /// toward zero (3.7 gives 3), and values too large for uint, or NaN, overflow the checked
        /// cast and give UInt32.MaxValue.
        /// </summary>
        SimulationResult FloatToUInt()
        {
            uint GetValue(float valueAsFloat)
            {
                try
                {
                    return valueAsFloat < 0 ? 0 : checked((uint) valueAsFloat);
                }
                catch (OverflowException)
                {
                    return UInt32.MaxValue;
                }
            }

            CheckForStackCorruption();
            var floatValue = UIntToReal(_stack.Pop());
            _stack.Push(GetValue(floatValue));

            _programCounter += 2;
            return SimulationResult.InProgress;
        }

        /// <summary>
        /// Clears the sign of a float held as bits; the word goes through UIntToReal and back.
        /// </summary>
        SimulationResult FAbs()
        {
            CheckForStackCorruption();
            var operand = UIntToReal(_stack.Pop());

            _stack.Push(RealToUInt(Math.Abs(operand)));

            _programCounter += 2;
            return SimulationResult.InProgress;
        }

        /// <summary>
        /// Both words are reinterpreted as float bits, with the top word as the right operand, and
        /// the float result is pushed back as its bit pattern.
        /// </summary>
        SimulationResult FloatMathOperation(Func<float, float, float> operation)
        {
            CheckForStackCorruption(1);

            var right = UIntToReal(_stack.Pop());
            var left = UIntToReal(_stack.Pop());

            var result = operation.Invoke(left, right);

            var resultAsUint = RealToUInt(result);
            _stack.Push(resultAsUint);

            _programCounter += 2;
            return SimulationResult.InProgress;
        }

        SimulationResult FAdd()
        {
            return FloatMathOperation((left, right) => left + right);
        }

        SimulationResult FSub()
        {
            return FloatMathOperation((left, right) => left - right);
        }

        SimulationResult FMul()
        {
            return FloatMathOperation((left, right) => left * right);
        }

        SimulationResult FPow()
        {
            // Computed in double by Math.Pow, then narrowed to float.
            return FloatMathOperation((left, right) => (float) Math.Pow(left, right));
        }

        SimulationResult FDiv()
        {
            // A zero divisor yields +0.0f instead of infinity or NaN.
            return FloatMathOperation((left, right) => right != 0 ? left / right : 0);
        }

        /// <summary>
        /// Float comparison of bit-reinterpreted operands; any comparison with NaN gives 0.
        /// </summary>
        SimulationResult FloatComparsionOperation(Func<float, float, bool> operation)
        {
            CheckForStackCorruption(1);

            var right = UIntToReal(_stack.Pop());
            var left = UIntToReal(_stack.Pop());

            _stack.Push(Convert.ToUInt32(operation(left, right)));

            _programCounter += 2;
            return SimulationResult.InProgress;
        }

        SimulationResult Feq()
        {
            return FloatComparsionOperation((left, right) => left == right);
        }

        SimulationResult Fgt()
        {
            return FloatComparsionOperation((left, right) => left > right);
        }

        SimulationResult Fge()
        {
            return FloatComparsionOperation((left, right) => left >= right);
        }

        SimulationResult Flt()
        {
            return FloatComparsionOperation((left, right) => left < right);
        }

        SimulationResult Fle()
        {
            return FloatComparsionOperation((left, right) => left <= right);
        }

        /// <summary>
        /// Pops the bit position (top), then the value, and pushes that single bit. C# masks uint
        /// shift counts to 5 bits, so position 33 reads bit 1.
        /// </summary>
        SimulationResult Extract()
        {
            CheckForStackCorruption(1);

            var bitPosition = Convert.ToInt32(_stack.Pop());
            var value = Convert.ToUInt32(_stack.Pop());

            _stack.Push(Convert.ToUInt32(1 & (value >> bitPosition)));

            _programCounter += 2;
            return SimulationResult.InProgress;
        }

        /// <summary>
        /// Pops the bit value (only bit 0 counts), then the position (masked to 0..31), then the
        /// word. It pushes the word with that bit cleared or set; for example, 0b1010 with position
        /// 0 and bit 1 becomes 0b1011.
        /// </summary>
        SimulationResult PutBit()
        {
            CheckForStackCorruption(2);

            var bitValue = Convert.ToInt32(_stack.Pop() & 1);
            var bitPosition = Convert.ToInt32(_stack.Pop() & 31);
            var value = Convert.ToUInt32(_stack.Pop());

            if (bitValue == 0)
            {
                // The clear path uses an int mask, and Convert.ToUInt32 narrows the widened result
                // back to a uint word.
                _stack.Push(Convert.ToUInt32(value & ~(1 << bitPosition)));
            }
            else
            {
                _stack.Push(BitConverter.ToUInt32(BitConverter.GetBytes(value | 1u << bitPosition), 0));
            }
            _programCounter += 2;
            return SimulationResult.InProgress;
        }

        /// <summary>
        /// Pops the count, then the value. Counts of 32 or more give 0 instead of the 5-bit masking
        /// that C# applies to shifts; otherwise bits shifted past bit 31 are lost, so 1 shifted by
        /// 31 gives 0x80000000.
        /// </summary>
        SimulationResult LShift()
        {
            CheckForStackCorruption(1);

            var bitsCount = Convert.ToInt32(_stack.Pop());
            var result = _stack.Pop();

            _stack.Push((unchecked((uint)(bitsCount < 32 ? (int)result << bitsCount : 0))));

            _programCounter += 2;
            return SimulationResult.InProgress;
        }

        /// <summary>
        /// Logical right shift of the unsigned word; counts of 32 or more give 0.
        /// </summary>
        SimulationResult RShift()
        {
            CheckForStackCorruption(1);

            var bitsCount = Convert.ToInt32(_stack.Pop());
            var result = _stack.Pop();

            _stack.Push(bitsCount < 32 ? result >> bitsCount : 0u);

            _programCounter += 2;
            return SimulationResult.InProgress;
        }

        /// <summary>
        /// Pushes a word with only bit pos set; the shift count is masked to 5 bits, so pos 32
        /// gives 1.
        /// </summary>
        SimulationResult Decode32()
        {
            CheckForStackCorruption();

            var pos = Convert.ToInt32(_stack.Pop());
            _stack.Push(Convert.ToUInt32(1u << pos));

            _programCounter += 2;
            return SimulationResult.InProgress;
        }

        /// <summary>
        /// Pushes the index of the highest set bit, for example 0x10 gives 4. Both 0 and 1 give 0,
        /// because a zero input skips the loop and is pushed as 0.
        /// </summary>
        SimulationResult Code32()
        {
            CheckForStackCorruption();

            uint source = _stack.Pop();
            uint returning = 0;
            while (source > 0)
            {
                returning++;
                source >>= 1;
            }
            if (returning > 0)
            {
                _stack.Push(returning - 1);
            }
            else
            {
                _stack.Push(0);
            }

            _programCounter += 2;
            return SimulationResult.InProgress;
        }

        /// <summary>
        /// Loads a variable of the innermost function block instance, whose id is the operand
        /// before the opcode. An array is checked for an element count that matches its byte length
        /// and padded to whole words. Its words are then pushed from last to first, so bytes 0..3
        /// end on top; 6 bytes become 8, and bytes 4..7 are pushed before 0..3. A Bool pushes only
        /// its first byte, and another scalar pushes its first 4 bytes.
        /// </summary>
        SimulationResult LoadI()
        {
            var variableId = _code.GetCode(_programCounter - 2, _networkPointer);
            // Peek throws if no instance id has been pushed, for example after SimulateFunction
            // with no function block call.
            var instanceId = _functionBlockInstancesStack.Peek();
            var loadedVariable = _simulationVariableRepo.LoadByIdentificator(new FbVariableIdentificator(variableId, instanceId));
            switch (loadedVariable.Type)
            {
                // The array pattern is tested first, so it wins for any variable type that would
                // also match StType.
                case ArrayType arrayType:
                    if (arrayType.GetLength() != loadedVariable.Value.Length / loadedVariable.ElementTypeSize)
                    {
                        throw new SimulationException(Resources.SimulationError_WrongVariableValueSize, _networkPointer);
                    }

                    int neededBytesCountToBitConverter = NeededBytesCountToBitConverter;
                    var normalizedValueBytes = ComplementBytesToSize(loadedVariable.Value, neededBytesCountToBitConverter).ToArray();
                    for (int i = normalizedValueBytes.Length - neededBytesCountToBitConverter; i > -1; i -= neededBytesCountToBitConverter)
                    {
                        var valueToPutOnStack = normalizedValueBytes.Skip(i).Take(neededBytesCountToBitConverter).ToArray();
                        _stack.Push(BitConverter.ToUInt32(valueToPutOnStack, 0));
                    }
                    break;
                case StType _ when loadedVariable.Type == StType.Bool:
                    _stack.Push(loadedVariable.Value[0]);
                    break;
                case StType _:
                    _stack.Push(BitConverter.ToUInt32(loadedVariable.Value, 0));
                    break;
                default:
                    throw new NotSupportedException();
            }

            _programCounter += 2;
            return SimulationResult.InProgress;
        }

        /// <summary>
        /// Mirrors LoadI. For arrays, the word count is the byte size rounded up to whole words,
        /// and the first word popped becomes the lowest bytes; the padding of the last word is not
        /// stored. Scalars are always stored as 4 bytes.
        /// </summary>
        SimulationResult SaveI()
        {
            var variableId = _code.GetCode(_programCounter - 2, _networkPointer);
            var instanceId = _functionBlockInstancesStack.Peek();
            var loadedVariable = _simulationVariableRepo.LoadByIdentificator(new FbVariableIdentificator(variableId, instanceId));

            switch (loadedVariable.Type)
            {
                case ArrayType arrayType:
                    // For example, 3 elements of 2 bytes give 6 bytes, which need 2 words; their 8
                    // bytes are produced and the last 2 are dropped.
                    var bytesArraySize = arrayType.GetLength() * loadedVariable.ElementTypeSize;
                    var intArraySize = (bytesArraySize % sizeof(uint)) == 0
                        ? bytesArraySize / sizeof(uint)
                        : bytesArraySize / sizeof(uint) + 1;

                    // The stack is popped lazily, once per word in range order, so the top word
                    // fills bytes 0..3, matching the order in which LoadI pushed them.
                    loadedVariable.Value = Enumerable.Range(0, intArraySize)
                        .SelectMany(_ => BitConverter.GetBytes(_stack.Pop()))
                        .Take(bytesArraySize)
                        .ToArray();
                    break;
                case StType _:
                    loadedVariable.Value = BitConverter.GetBytes(_stack.Pop());
                    break;
                default:
                    throw new NotSupportedException();
            }

            _programCounter += 2;
            return SimulationResult.InProgress;
        }

        /// <summary>
        /// Unlike LoadI, the instance id is popped from the operand stack, so any instance can be
        /// read. A 4-byte value is pushed as a uint word, and any other length pushes only its
        /// first byte.
        /// </summary>
        SimulationResult LoadIEx()
        {
            var variableId = _code.GetCode(_programCounter - 2, _networkPointer);
            var instanceId = (int) _stack.Pop();
            var loadedVariable = _simulationVariableRepo.LoadByIdentificator(new FbVariableIdentificator(variableId, instanceId));
            var bytes = loadedVariable.Value;
            var pushValue = IsByteArrayValid(bytes) ? BitConverter.ToUInt32(bytes, 0) : bytes[0];
            _stack.Push(pushValue);

            _programCounter += 2;
            return SimulationResult.InProgress;
        }

        /// <summary>
        /// Pops the instance id (top) and then the value, and always stores the value as 4 bytes,
        /// whatever the variable's type.
        /// </summary>
        SimulationResult SaveIEx()
        {
            var variableId = _code.GetCode(_programCounter - 2, _networkPointer);
            var instanceId = (int) _stack.Pop();
            var identificator = new FbVariableIdentificator(variableId, instanceId);
            var loadedVariable = _simulationVariableRepo.LoadByIdentificator(identificator);
            loadedVariable.Value = BitConverter.GetBytes(_stack.Pop());

            _programCounter += 2;
            return SimulationResult.InProgress;
        }

        /// <summary>
        /// Pops an element index and pushes that array element of the innermost instance,
        /// zero-padded to a word. With ElementTypeSize 2 and index 3, bytes 6..7 are read and then
        /// followed by two zero bytes. It throws when the variable is not an array or the index is
        /// not below its length.
        /// </summary>
        SimulationResult RLoadI()
        {
            var variableId = _code.GetCode(_programCounter - 2, _networkPointer);
            var index = Convert.ToUInt32(_stack.Pop());
            var instanceId = _functionBlockInstancesStack.Peek();
            var loadedVariable = _simulationVariableRepo.LoadByIdentificator(new FbVariableIdentificator(variableId, instanceId));
            if (!(loadedVariable.Type is ArrayType arrayType))
            {
                throw new InvalidOperationException();
            }
            if (index >= arrayType.GetLength())
            {
                throw new SimulationException(Resources.SimulationError_WrongArrayIndex, _networkPointer);
            }
            var loadedValuePart = loadedVariable.Value
                .Skip(Convert.ToInt32(index) * loadedVariable.ElementTypeSize)
                .Take(loadedVariable.ElementTypeSize);

            loadedValuePart = ComplementBytesToSize(loadedValuePart, NeededBytesCountToBitConverter);
            _stack.Push(BitConverter.ToUInt32(loadedValuePart.ToArray(), 0));

            _programCounter += 2;
            return SimulationResult.InProgress;
        }

        /// <summary>
        /// Pops the value (top), then the element index. It requires an array whose byte length
        /// equals element count times ElementTypeSize, then copies the first ElementTypeSize bytes
        /// of the value's BitConverter bytes into the element's slot. With size 2 and index 3, the
        /// copy lands at bytes 6..7.
        /// </summary>
        SimulationResult RSaveI()
        {
            var variableId = _code.GetCode(_programCounter - 2, _networkPointer);
            var valueToSave = BitConverter.GetBytes(_stack.Pop());
            var indexOfElement = _stack.Pop();
            var instanceId = _functionBlockInstancesStack.Peek();
            var identifcator = new FbVariableIdentificator(variableId, instanceId);
            var fbVariable = _simulationVariableRepo.LoadByIdentificator(identifcator);
            if (!(fbVariable.Type is ArrayType arrayType) || fbVariable.Value.Length != arrayType.GetLength() * fbVariable.ElementTypeSize)
            {
                throw new InvalidOperationException();
            }

            // The index is turned into a byte offset before the bounds check, so the check
            // compares offsets, not element numbers.
            indexOfElement = indexOfElement * (uint) fbVariable.ElementTypeSize;

            if (indexOfElement > fbVariable.Value.Length - 1)
            {
                throw new SimulationException(Resources.SimulationError_WrongArrayIndex, _networkPointer);
            }

            Buffer.BlockCopy(valueToSave, 0, fbVariable.Value, (int) indexOfElement, fbVariable.ElementTypeSize);
            _programCounter += 2;
            return SimulationResult.InProgress;
        }

        /// <summary>
        /// True only for exactly 4 bytes, the length BitConverter.ToUInt32 reads in LoadIEx.
        /// </summary>
        bool IsByteArrayValid(byte[] bytes)
        {
            return bytes.Length == NeededBytesCountToBitConverter;
        }

        /// <summary>
        /// Executes one code word and reports whether the run is finished. Words below 0x8000 are
        /// operands: they are stepped over by 2, and the instruction after them reads them back at
        /// negative offsets. From 0x8000 up to 0x8EFF the top bit is cleared before lookup, so
        /// 0x8005 dispatches as OpCode 5. Words from 0x8F00 up are used unchanged.
        /// </summary>
        SimulationResult StepPCode(uint currentTime, DateTime currentDateTime)
        {
            // Call wrappers count depth here, so that a return can tell a nested call from the end
            // of the entry network.
            SimulationResult CallInvocation()
            {
                _callDepth++;
                return Call();
            }

            SimulationResult CallFunctionBlockInvocation()
            {
                _callDepth++;
                return CallFunctionBlock();
            }

            SimulationResult ReturnFunctionInvocation()
            {
                // Depth 0 means this return leaves the entry network: one word is popped and the
                // run completes instead of popping _networksStack. ReturnFunctionBlockInvocation
                // below does the same.
                if (_callDepth == 0)
                {
                    _stack.Pop();
                    return SimulationResult.Completed;
                }

                _callDepth--;
                return ReturnFromFunction();
            }

            SimulationResult ReturnFunctionBlockInvocation()
            {
                if (_callDepth == 0)
                {
                    _stack.Pop();
                    return SimulationResult.Completed;
                }

                _callDepth--;
                return ReturnFromFunctionBlock();
            }

            var pCode = _code.GetCode(_programCounter, _networkPointer);

            // Recorded before the instruction runs, so growth caused by the final instruction is
            // not counted.
            if (_stack.Count > MaxSP)
            {
                MaxSP = _stack.Count;
            }

            if (pCode < 0x8000)
            {
                _programCounter += 2;
                return SimulationResult.InProgress;
            }

            var opCode = pCode >= 0x8F00 ? pCode : (pCode & 0x7FFF);

            SimulationResult simulationResult;

            switch ((OpCode) opCode)
            {
                case OpCode.Call:
                    simulationResult = CallInvocation();
                    break;
                case OpCode.CallFb:
                    simulationResult = CallFunctionBlockInvocation();
                    break;
                
                case OpCode.End:
                    simulationResult = End();
                    break;
                case OpCode.RetFunc:
                    simulationResult = ReturnFunctionInvocation();
                    break;
                case OpCode.RetFb:
                    simulationResult = ReturnFunctionBlockInvocation();
                    break;

                case OpCode.Enter:
                    simulationResult = Enter();
                    break;

                case OpCode.Exit:
                    simulationResult = Exit();
                    break;


                case OpCode.LShift:
                    simulationResult = LShift();
                    break;

                case OpCode.RShift:
                    simulationResult = RShift();
                    break;


                case OpCode.StackLoad:
                    simulationResult = StackLoad();
                    break;

                case OpCode.SPut:
                    simulationResult = SPut();
                    break;

                case OpCode.Save:
                    simulationResult = Save();
                    break;

                case OpCode.Load:
                    simulationResult = Load();
                    break;

                case OpCode.SaveI:
                    simulationResult = SaveI();
                    break;
                case OpCode.LoadI:
                    simulationResult = LoadI();
                    break;

                case OpCode.SaveIEx:
                    simulationResult = SaveIEx();
                    break;
                case OpCode.LoadIEx:
                    simulationResult = LoadIEx();
                    break;

                case OpCode.MultiPush:
                    simulationResult = MultiPush();
                    break;

                case OpCode.MultiDrop:
                    simulationResult = MultiDrop();
                    break;

                case OpCode.SGet:
                    simulationResult = SGet();
                    break;



                case OpCode.Add:
                    simulationResult = Add();
                    break;
                case OpCode.Sub:
                    simulationResult = Sub();
                    break;
                case OpCode.Mul:
                    simulationResult = Mul();
                    break;
                case OpCode.Div:
                    simulationResult = Div();
                    break;
                case OpCode.Mod:
                    simulationResult = Mod();
                    break;

                case OpCode.FAdd:
                    simulationResult = FAdd();
                    break;
                case OpCode.FSub:
                    simulationResult = FSub();
                    break;
                case OpCode.FMul:
                    simulationResult = FMul();
                    break;
                case OpCode.FDiv:
                    simulationResult = FDiv();
                    break;

                case OpCode.FAbs:
                    simulationResult = FAbs();
                    break;

                case OpCode.Swap:
                    simulationResult = Swap();
                    break;
                case OpCode.Dup:
                    simulationResult = Dup();
                    break;
                case OpCode.Drop:
                    simulationResult = Drop();
                    break;

                case OpCode.And:
                    simulationResult = And();
                    break;
                case OpCode.Or:
                    simulationResult = Or();
                    break;
                case OpCode.Xor:
                    simulationResult = Xor();
                    break;

                case OpCode.NEq:
                    simulationResult = Neq();
                    break;
                case OpCode.Eq:
                    simulationResult = Eq();
                    break;
                case OpCode.Lt:
                    simulationResult = Lt();
                    break;
                case OpCode.Le:
                    simulationResult = Le();
                    break;
                case OpCode.Gt:
                    simulationResult = Gt();
                    break;
                case OpCode.Ge:
                    simulationResult = Ge();
                    break;

                case OpCode.FLt:
                    simulationResult = Flt();
                    break;
                case OpCode.FLe:
                    simulationResult = Fle();
                    break;
                case OpCode.FEq:
                    simulationResult = Feq();
                    break;
                case OpCode.FGt:
                    simulationResult = Fgt();
                    break;
                case OpCode.FGe:
                    simulationResult = Fge();
                    break;

                case OpCode.FPow:
                    simulationResult = FPow();
                    break;

                case OpCode.Sel:
                    simulationResult = Sel();
                    break;

                case OpCode.Extract:
                    simulationResult = Extract();
                    break;
                case OpCode.PutBit:
                    simulationResult = PutBit();
                    break;
                case OpCode.Code32:
                    simulationResult = Code32();
                    break;
                case OpCode.Decode32:
                    simulationResult = Decode32();
                    break;

                case OpCode.UlongToFloat:
                    simulationResult = UIntToFloat();
                    break;
                case OpCode.FloatToUlong:
                    simulationResult = FloatToUInt();
                    break;

                case OpCode.RLoad:
                    simulationResult = RLoad();
                    break;
                case OpCode.RSave:
                    simulationResult = RSave();
                    break;
                case OpCode.RLoadI:
                    simulationResult = RLoadI();
                    break;
                case OpCode.RSaveI:
                    simulationResult = RSaveI();
                    break;

                case OpCode.ToBit:
                    simulationResult = ToBit();
                    break;
                case OpCode.RsGet:
                    simulationResult = RsGet();
                    break;
                case OpCode.RsPut:
                    simulationResult = RsPut();
                    break;

                case OpCode.JumpNot:
                    simulationResult = JumpNot();
                    break;
                case OpCode.Goto:
                    simulationResult = Goto();
                    break;

                case OpCode.Not:
                    simulationResult = Not();
                    break;

                case OpCode.FirstBit:
                    simulationResult = FirstBit();
                    break;

                case OpCode.StackToStack:
                    simulationResult = StackStack();
                    break;
                case OpCode.MemToMem:
                    simulationResult = MemoryToMemory();
                    break;

                case OpCode.GetDateTime:
                    simulationResult = GetDateTime(currentDateTime);
                    break;
                case OpCode.GetTime:
                    simulationResult = GetTime(currentTime);
                    break;

                // Any other code stops the run with an error that names the unknown opcode.
                default:
                    throw new SimulationException(Resources.SimulationError_InvalidPCode.Format((OpCode) opCode),
                        _networksStack.Peek());
            }

            return simulationResult;
        }

        /// <summary>
        /// Pushes the time value the caller passed into the run, unchanged by the simulator.
        /// </summary>
        SimulationResult GetTime(uint currentTime)
        {
            _stack.Push(currentTime);
            _programCounter += 2;
            return SimulationResult.InProgress;
        }

        /// <summary>
        /// Pushes the caller's DateTime as the value produced by UnixDateTimeSince2000Converter, so
        /// the result does not depend on the host clock.
        /// </summary>
        SimulationResult GetDateTime(DateTime current)
        {
            var dateTimeConverter = UnixDateTimeSince2000Converter.Instance;
            var unixTime = dateTimeConverter.ConvertFrom(current);
            _stack.Push(unixTime);
            _programCounter += 2;
            return SimulationResult.InProgress;
        }

        /// <summary>
        /// Reinterprets the float's bits, with no numeric conversion: 1.0f becomes 0x3F800000.
        /// UIntToReal is the inverse, and float values travel through the stack in this form.
        /// </summary>
        public static uint RealToUInt(float value)
        {
            return BitConverter.ToUInt32(BitConverter.GetBytes(value), 0);
        }

        public static float UIntToReal(uint value)
        {
            return BitConverter.ToSingle(BitConverter.GetBytes(value), 0);
        }

        /// <summary>
        /// Returns name of current running function or program
        /// </summary>
        /// <returns>Name of current running function or program</returns>
        private string GetCurrentUnitName()
        {
            return _networkToUnitName[_networksStack.Peek()];
        }

        /// <summary>
        /// Throws unless the stack holds more than stackSize words, so 0 demands one word and Sel's
        /// 2 demands three; only the depth is checked, not the contents.
        /// </summary>
        private void CheckForStackCorruption(int stackSize = 0)
        {
            if (_stack.Count <= stackSize)
            {
                throw new SimulationException(Resources.SimulationError_StackCorruption, _networksStack.Peek());
            }
        }

        /// <summary>
        /// Lazily yields the source and then zero bytes up to the next multiple of size, so 6 bytes
        /// with size 4 give 8. A source already a multiple of size, or empty, gets no padding.
        /// </summary>
        private static IEnumerable<byte> ComplementBytesToSize(IEnumerable<byte> source, int size)
        {
            int count = 0;
            foreach (var element in source)
            {
                yield return element;
                count++;
            }
            while (count % size != 0)
            {
                yield return 0;
                count++;
            }
        }
    }
}
