/*
 * Compiles stack code that stores a container parameter's value into its input variable, subject
 * to a change tolerance. BuildToProgram pushes its operands in a fixed order and then emits
 * DynLimitVar. The operands are: the source value (the parameter's variable, an array element, or
 * a local temporary), the input variable's address resolved lazily, a null, the tolerance
 * constant, and the output variable. From and FromTemporaryVariable choose between the source
 * kinds, and LoadSourceVariableValue dispatches on that choice.
 */
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using Simulator;
using Jalmenex.Compiling.Export;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

internal sealed class ElementThatUpdateStorageContainerParameter : Element
{
    private readonly BaseVariableInfo _variableDescriptor;
    /// <summary>
    /// -1 means the source is the parameter's own variable; zero or above names a local temporary
    /// variable of the program.
    /// </summary>
    private readonly int _tempVariableIndex;
    /// <summary>
    /// Converted at build time to a single-precision float for Float variables, otherwise to a
    /// 32-bit unsigned integer.
    /// </summary>
    private readonly object _tolerance;
    /// <summary>
    /// Looked up by the descriptor's UniqueId to find the input variable whose address is emitted.
    /// </summary>
    private readonly IAdditionalVariableRepository _inputVariableRepository;

    /// <summary>
    /// Leaves every field at its default, so _tempVariableIndex is 0 here rather than -1.
    /// </summary>
    public ElementThatUpdateStorageContainerParameter()
    {
    }

    private ElementThatUpdateStorageContainerParameter(BaseVariableInfo variableDescriptor, int tempVariableIndex,
        object tolerance, IAdditionalVariableRepository inputVariableRepository)
    {
        _variableDescriptor = variableDescriptor;
        _tempVariableIndex = tempVariableIndex;
        _tolerance = tolerance;
        _inputVariableRepository = inputVariableRepository;
    }

    /// <summary>
    /// Uses the -1 sentinel, so the source is read from the parameter variable itself.
    /// </summary>
    public static ElementThatUpdateStorageContainerParameter From(BaseVariableInfo variableDescriptor,
        object tolerance, IAdditionalVariableRepository inputVariableRepository)
    {
        return new ElementThatUpdateStorageContainerParameter(variableDescriptor, -1, tolerance,
            inputVariableRepository);
    }

    public static ElementThatUpdateStorageContainerParameter FromTemporaryVariable(int tempVariableIndex,
        BaseVariableInfo variableDescriptor, object tolerance, IAdditionalVariableRepository inputVariableRepository)
    {
        // Negative indexes are rejected so that a temporary index can never be mistaken for the -1
        // sentinel.
        if (tempVariableIndex < 0)
        {
            throw new ArgumentOutOfRangeException(nameof(tempVariableIndex));
        }

        return new ElementThatUpdateStorageContainerParameter(variableDescriptor, tempVariableIndex, tolerance,
            inputVariableRepository);
    }

    protected override void BuildToProgram(ProgramCode program, Jalmenex.Compiling.ICompiler compiler,
        Jalmenex.Compiling.ISynchronizationContext context)
    {
        // загружаем в стек значение параметра, не важно, это переменная или элемент массива
        LoadSourceVariableValue(program, compiler, context);

        // загружаем в стек адрес входной переменной
        program.AddLazyCode(program.GetCodeSize(), () => 
        {
            // Runs when lazy code is resolved, not at registration; the code is registered at the
            // current code size so the address bytes are generated later in this place.
            var inputVariable = _inputVariableRepository.LoadInputVariableByVariableInfo(_variableDescriptor.UniqueId)
                ?.GetRealVariable(program);
            if (inputVariable is null)
                throw new CompilerException();

            var address = inputVariable.Address;
            // An address of -1 is rejected with CompilerException, the same as a missing input
            // variable.
            if (address == -1)
            {
                throw new CompilerException();
            }

            // The address is encoded as a constant block in a separate ProgramCode, and its code
            // is returned.
            return GenerateCodeFromVariableAddress(address, program.Generator);
        });

        // загружаем NULL в стек
        program.Stack.PushValue(Methods.NullBytes);

        // загружаем точность изменения переменной
        var bytes = _variableDescriptor.TypeVariable == VariableType.Float
            ? BitConverter.GetBytes(Convert.ToSingle(_tolerance))
            : BitConverter.GetBytes(Convert.ToUInt32(_tolerance));
        // Example: a tolerance of 0.5 gives the four bytes of single 0.5 for a Float variable, but
        // Convert.ToUInt32 rounds 0.5 to even, giving 0 for other types; a negative tolerance
        // throws OverflowException there.
        program.AddConstantBlockToCode(bytes);
        Methods.Blocks[FB.ConstLoadingOperation].Invoke(program, bytes);

        // Загружаем в стек индекс, выходной переменой для сохранения полученных данных
        var outputVariable = _variableDescriptor.GetRealVariable(program);
        // A DVar constant with a null value is built first, then the DVar block is invoked with
        // the real output variable.
        var deviceVariable = ConstantElement<object>.Create(FB.DVar, null);
        deviceVariable.Build(program, compiler, context);
        Methods.Blocks[FB.DVar].Invoke(program, outputVariable);

        // Загружаем новое значение в переменную
        program.AddFunctionalBlockToCode(FB.DynLimitVar);
        // Must come last, after all five operands are pushed in the order above.
        Methods.Blocks[FB.DynLimitVar].Invoke(program);
    }

    private void LoadSourceVariableValue(ProgramCode program, Jalmenex.Compiling.ICompiler compiler,
        Jalmenex.Compiling.ISynchronizationContext context)
    {
        // Four cases: own variable or own array element, temporary variable or temporary array
        // element.
        if (_tempVariableIndex < 0)
        {
            if (_variableDescriptor is not ArrayElementVariableInfo arrayElementVariableInfo)
            {
                LoadVariableOrArray();
                return;
            }

            LoadArrayElement(arrayElementVariableInfo);
            return;
        }

        if (_variableDescriptor is not ArrayElementVariableInfo tempArrayElementVariableInfo)
        {
            LoadTempVariableOrArray();
            return;
        }

        LoadTempArrayElement(tempArrayElementVariableInfo);
        return;

        void LoadVariableOrArray()
        {
            // Loads the whole variable by its Id through LoadInt.
            var variable = _variableDescriptor.GetRealVariable(program);
            var idConstant = ConstantElement<int>.Create(FB.LoadInt, variable.Id);
            idConstant.Build(program, compiler, context);
            Methods.Blocks[FB.LoadInt].Invoke(program, variable);
        }

        void LoadArrayElement(ArrayElementVariableInfo arrayElementVariableInfo)
        {
            // The element is loaded through its parent array: the element index is pushed first,
            // then the array's Id; for example, index 3 is emitted as the four bytes from
            // BitConverter.GetBytes(3).
            var variable = arrayElementVariableInfo.Parent.GetRealVariable(program);
            ConstantElement<int>.Create(FB.ConstLoadingOperation,
                arrayElementVariableInfo.ElementIndex).Build(program, compiler, context);
            ConstantElement<int>.Create(FB.LoadDeviceArray, variable.Id).Build(program,
                compiler, context);
            Methods.Blocks[FB.ConstLoadingOperation].Invoke(program,
                BitConverter.GetBytes(arrayElementVariableInfo.ElementIndex));
            Methods.Blocks[FB.LoadDeviceArray].Invoke(program, variable);
        }

        void LoadTempVariableOrArray()
        {
            // An existing program variable at this index is reused, otherwise a local of the
            // descriptor's type is created, so elements sharing an index share one local.
            var variable = program.GetVariable(_tempVariableIndex) ?? program.CreateVariable(_tempVariableIndex,
                _variableDescriptor.TypeVariable, StorageType.Local);
            var idConstant = ConstantElement<int>.Create(FB.LoadInt, variable.Id);
            idConstant.Build(program, compiler, context);
            Methods.Blocks[FB.LoadInt].Invoke(program, variable);
        }

        void LoadTempArrayElement(ArrayElementVariableInfo arrayElementVariableInfo)
        {
            var variable = program.GetVariable(_tempVariableIndex) ?? program.CreateVariable(_tempVariableIndex,
                _variableDescriptor.TypeVariable, StorageType.Local);

            // A temporary that is not a device array is loaded whole through LoadInt, even though
            // the descriptor names an array element.
            if (variable is DeviceArrayVariable deviceArray)
            {
                ConstantElement<int>.Create(FB.ConstLoadingOperation,
                    arrayElementVariableInfo.ElementIndex).Build(program, compiler, context);
                ConstantElement<int>.Create(FB.LoadDeviceArray, deviceArray.Id).Build(
                    program, compiler, context);
                Methods.Blocks[FB.ConstLoadingOperation].Invoke(program,
                    BitConverter.GetBytes(arrayElementVariableInfo.ElementIndex));
                Methods.Blocks[FB.LoadDeviceArray].Invoke(program, deviceArray);
            }
            else
            {
                var idConstant = ConstantElement<int>.Create(FB.LoadInt, variable.Id);
                idConstant.Build(program, compiler, context);
                Methods.Blocks[FB.LoadInt].Invoke(program, variable);
            }
        }
    }

    private static IEnumerable<int> GenerateCodeFromVariableAddress(int variableAddress, Generator generator)
    {
        // Uses the device architecture's stack cell size so the encoded address matches the
        // target's layout.
        var programCode = new ProgramCode(generator, generator.DeviceDescription.Architecture.StackCellSize);
        programCode.AddConstantBlockToCode(BitConverter.GetBytes(variableAddress));
        return programCode.GetCode();
    }

    public override string ToString()
    {
        return $"SAVE_CS [TempVariableIndex={_tempVariableIndex}, Parameter={_variableDescriptor}]";
    }

    /// <summary>
    /// Produces no outputs; its effect is only the store into the variable.
    /// </summary>
    protected override int GetOutputCount()
    {
        return 0;
    }
}
