using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ProgrammableRelay.BoundaryObjects;
using Jalmenex.ProgrammableRelay.LowLevelStructures;

namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// The user program as it is compiled for the device: the bytes of its code, the variables that
    /// its elements hold by their indexes and the stack as the built code leaves it. The operands of
    /// an instruction go before it in the code.
    /// </summary>
    public class ProgramCode
    {
        private readonly List<int> _code = new List<int>();
        private readonly List<(int Position, Func<IEnumerable<int>> Code)> _lazyCode = new List<(int, Func<IEnumerable<int>>)>();
        private readonly Dictionary<int, BaseVariable> _variables = new Dictionary<int, BaseVariable>();

        public ProgramCode(Generator generator)
            : this(generator, generator.DeviceDescription.Architecture.StackCellSize)
        {
        }

        public ProgramCode(Generator generator, int stackCellSize)
        {
            Generator = generator ?? throw new ArgumentNullException(nameof(generator));
            Stack = new StackBuild(stackCellSize, () => CurrentInstructionCount);
        }

        public Generator Generator { get; }

        public StackBuild Stack { get; }

        /// <summary>
        /// Instance of the function block of each element that has one.
        /// </summary>
        public IDictionary<object, FunctionalBlockInstance> ListBlockInstance { get; } = new Dictionary<object, FunctionalBlockInstance>();

        /// <summary>
        /// Count of the variable indexes handed out.
        /// </summary>
        public int CountVariable { get; set; }

        /// <summary>
        /// Count of the instructions in the code.
        /// </summary>
        public long CurrentInstructionCount { get; private set; }

        #region Variables

        public int GetNextIndexVariable() => CountVariable++;

        public void ResetVariableIndexCounter() => CountVariable = 0;

        /// <summary>
        /// The variable with the given index; null when there is none.
        /// </summary>
        public BaseVariable GetVariable(int index)
        {
            return _variables.TryGetValue(index, out var variable) ? variable : null;
        }

        /// <summary>
        /// The variable with the given index, made with the given type when there is none.
        /// </summary>
        public BaseVariable GetVariable(int index, VariableType type)
        {
            return GetVariable(index) ?? CreateVariable(index, type);
        }

        public BaseVariable CreateVariable(int index, VariableType type, StorageType storageType = StorageType.Auto)
        {
            return AddVariable(index, Generator.CreateVariable(type, storageType));
        }

        public DeviceArrayVariable CreateArrayVariable(int index, ArrayType arrayType, StorageType storageType = StorageType.Auto)
        {
            return (DeviceArrayVariable)AddVariable(index, Generator.CreateArrayVariable(arrayType, storageType, null, null));
        }

        /// <summary>
        /// An array variable whose memory is chosen by what links to the array and its elements.
        /// </summary>
        public DeviceArrayVariable CreateArrayVariableByReferences(int index, ArrayType arrayType, object defaultValue,
            ArrayVariableReferencesData referencesData, StorageType storageType)
        {
            return (DeviceArrayVariable)AddVariable(index,
                Generator.CreateArrayVariable(arrayType, storageType, defaultValue, referencesData.GetAllReferences()));
        }

        /// <summary>
        /// Id of the variable of the input of the device with the given number; -1, which no
        /// variable has, when the device has no such input.
        /// </summary>
        public int GetInput(int inputNumber) => Generator.GetInputVariable(new GlobalVariableIndex(0, inputNumber))?.Id ?? -1;

        public int GetOutput(int outputNumber) => Generator.GetOutputVariable(new GlobalVariableIndex(0, outputNumber))?.Id ?? -1;

        private BaseVariable AddVariable(int index, BaseVariable variable)
        {
            _variables.Add(index, variable);
            return variable;
        }

        #endregion

        #region Code

        /// <summary>
        /// The instance of a block of the given kind that the element keeps in this program.
        /// </summary>
        public FunctionalBlockInstance GetBlockInstanceForElement(object element, FB blockType)
        {
            if (!ListBlockInstance.TryGetValue(element, out var instance))
            {
                instance = Generator.CreateInstance(new FunctionalBlockTemplate(blockType, blockType.ToString(), Enumerable.Empty<VariableTemplate>()));
                ListBlockInstance.Add(element, instance);
            }

            return instance;
        }

        public void AddFunctionalBlockToCode(FB block)
        {
            AddInstruction(block);
        }

        /// <summary>
        /// A call of the instance: its id, then its block.
        /// </summary>
        public void AddFunctionalBlockToCode(FunctionalBlockInstance instance)
        {
            AddDataToCode(BitConverter.GetBytes(checked((ushort)instance.InstanceId)));
            AddInstruction(instance.Template.Type);
        }

        /// <summary>
        /// An instruction on a variable of the program: the id of the variable, then the block.
        /// </summary>
        public void AddVariableBlockToCode(int variableId, FB block)
        {
            AddDataToCode(BitConverter.GetBytes(checked((ushort)variableId)));
            AddInstruction(block);
        }

        /// <summary>
        /// An instruction on a variable of a function block: its attribute, its index in the block,
        /// then the block.
        /// </summary>
        public void AddFunctionBlockVariableToCode(VariableAttribute attribute, int variableIndex, FB block)
        {
            AddDataToCode(BitConverter.GetBytes(attribute.Value));
            AddDataToCode(BitConverter.GetBytes(checked((ushort)variableIndex)));
            AddInstruction(block);
        }

        public void AddDataToCode(IEnumerable<byte> data)
        {
            _code.AddRange(data.Select(item => (int)item));
        }

        /// <summary>
        /// A constant operand, widened with zeros to whole cells of the stack.
        /// </summary>
        public void AddConstantBlockToCode(byte[] value)
        {
            var cellSize = Stack.CellSize;
            var constant = new byte[Math.Max(1, (value.Length + cellSize - 1) / cellSize) * cellSize];
            Array.Copy(value, constant, value.Length);
            AddDataToCode(constant);
        }

        /// <summary>
        /// Code that is known only when the whole program is built, such as an address, to be put at
        /// the given place of the code.
        /// </summary>
        public void AddLazyCode(int position, Func<IEnumerable<int>> code)
        {
            if (position < 0 || position > _code.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(position));
            }

            _lazyCode.Add((position, code ?? throw new ArgumentNullException(nameof(code))));
        }

        /// <summary>
        /// Bytes of the code added so far, without the code that is put in later.
        /// </summary>
        public int GetCodeSize() => _code.Count;

        /// <summary>
        /// The whole code, with the later code in its places.
        /// </summary>
        public IReadOnlyList<int> GetCode()
        {
            var code = new List<int>(_code);
            var inserted = 0;
            foreach (var lazyCode in _lazyCode.OrderBy(item => item.Position))
            {
                var part = lazyCode.Code().ToList();
                code.InsertRange(lazyCode.Position + inserted, part);
                inserted += part.Count;
            }

            return code;
        }

        private void AddInstruction(FB block)
        {
            var opcode = BitConverter.GetBytes((int)block);
            AddDataToCode(opcode.Take(Math.Min(opcode.Length, Math.Max(1, Generator.DeviceDescription.Architecture.InstructionSize))));
            CurrentInstructionCount++;
        }

        #endregion

        #region Stack

        public StackCell PopStackCell() => Stack.Pop();

        public void PushStackValue(byte[] value, Func<string> description) => Stack.PushValue(value, description);

        /// <summary>
        /// The cells of the stack from the top down.
        /// </summary>
        public IEnumerable<StackCell> GetStackCells() => Stack.GetCells();

        public ProgramSnapshot GetSnapshot() => new ProgramSnapshot(Stack.GetCells());

        #endregion
    }
}
