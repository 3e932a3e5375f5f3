/*
 * Emits program code that sets separate output variables from single bits of one shared index
 * variable. The first GenerateVariable call allocates that variable with the type the factory
 * chose, and later calls reuse it. GetInputVariable works only after that first call. Each call
 * builds an index block for the shared variable, a power/AND/to-bit sequence for the bit's offset,
 * and a set-bit block for the target variable id.
 */
using System;
using Jalmenex.Compiling;
using Jalmenex.Compiling.Export;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
internal sealed class DemultiplexerElement
{
    private readonly ValueRange<GlobalVariableIndex> _inputIndexRange;
    private readonly VariableType _inputVariableType;
    /// <summary>
    /// -1 means the shared index variable has not been allocated yet.
    /// </summary>
    private int _indexVariable = -1;

    public DemultiplexerElement(ValueRange<GlobalVariableIndex> inputIndexRange, VariableType inputVariableType)
    {
        _inputIndexRange = inputIndexRange;
        _inputVariableType = inputVariableType;
    }

    public void GenerateVariable(int variableId, GlobalVariableIndex inputVariableIndex, ProgramCode program,
        ICompiler containerErrors, ISynchronizationContext synchronization)
    {
        // An index outside the element's range is refused, since its offset from MinValue would
        // not name a bit of this variable.
        if (!_inputIndexRange.Contains(inputVariableIndex))
        {
            throw new InvalidOperationException();
        }

        StackBuild stack = program.Stack;
        BaseVariable indexVariable;
        if (_indexVariable == -1)
        {
            _indexVariable = program.GetNextIndexVariable();
            indexVariable = program.CreateVariable(_indexVariable, _inputVariableType, StorageType.Immutable);
        }
        else
        {
            indexVariable = program.GetVariable(_indexVariable);
        }

        ConstantElement<int>.Create(FB.G_F_INDEX, indexVariable.Id).Build(program, containerErrors, synchronization);
        // Models the loaded value on the build stack so that the pops inside the converter have an
        // operand. The Pop at the end removes the cell the converter leaves.
        stack.PushValue(Constants.NullBytes, () => "LOAD");
        // The bit offset is counted from the range start. Input index 13 in a range starting at 8
        // gives 5, so the mask is 2^5 = 32.
        GenerateConverterIntToBit(inputVariableIndex.VariableIndex - _inputIndexRange.MinValue.VariableIndex, program, containerErrors, synchronization);
        ConstantElement<int>.Create(FB.G_F_SET_BIT, variableId).Build(program, containerErrors, synchronization);
        stack.Pop();
    }

    /// <summary>
    /// Throws CompilerException until GenerateVariable has allocated the shared variable.
    /// </summary>
    public BaseVariable GetInputVariable(ProgramCode program)
    {
        if (_indexVariable < 0)
        {
            throw new CompilerException(Resources.OutputBitMaskVariableNotCreated);
        }

        return program.GetVariable(_indexVariable);
    }

    private static void GenerateConverterIntToBit(int factor, ProgramCode program, ICompiler containerErrors, ISynchronizationContext synchronization)
    {
        ConstantElement<int>.Create(FB.G_F_POW, (int)Math.Pow(2, factor)).Build(program, containerErrors, synchronization);
        // Model stack trace: push the mask, pop it together with the loaded value as AND's
        // operands, push AND's result, pop it as TO_BIT's operand, then push the bit. That leaves
        // one cell for the caller to pop.
        program.PushStackValue(new byte[0], () => "STACK_LOAD" + factor);
        program.PopStackCell();
        program.PopStackCell();
        ConstantElement<object>.Create(FB.G_F_AND, null).Build(program, containerErrors, synchronization);
        program.PushStackValue(new byte[0], () => "AND");
        program.PopStackCell();
        ConstantElement<object>.Create(FB.G_F_TOBIT, null).Build(program, containerErrors, synchronization);
        program.PushStackValue(new byte[0], () => "TO_BIT");
    }
}
