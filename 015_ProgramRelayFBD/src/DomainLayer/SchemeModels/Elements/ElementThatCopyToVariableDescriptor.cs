/*
 * Emits program code that copies a source variable, found by index in the ProgramCode, into a
 * destination described by a BaseVariableInfo. BuildToProgram picks between copying to a whole
 * variable or array and copying to one array element. Each step builds a constant element and then
 * invokes the same-named Simulator block with a matching argument, so the compiled program and the
 * simulator follow the same sequence. The steps are emitted in the input order of the
 * "Копирование" block.
 */
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using Jalmenex.Compiling;
using Jalmenex.Compiling.Export;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

internal sealed class ElementThatCopyToVariableDescriptor : Element
{
    /// <summary>
    /// Destination of the copy, held as an ArrayElementVariableInfo for element writes.
    /// </summary>
    private readonly BaseVariableInfo _variableInfo;
    /// <summary>
    /// Index that program.GetVariable resolves to the source variable.
    /// </summary>
    private readonly int _tempVariableIndex;

    /// <summary>
    /// Leaves both fields at their defaults (null and 0).
    /// </summary>
    public ElementThatCopyToVariableDescriptor()
    {
    }

    public ElementThatCopyToVariableDescriptor(int sourceVariableIndex, BaseVariableInfo destVariable)
    {
        _variableInfo = destVariable;
        _tempVariableIndex = sourceVariableIndex;
    }

    protected override void BuildToProgram(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
    {
        // Every destination other than an array element, including a whole array, takes the first
        // branch.
        if (_variableInfo is not ArrayElementVariableInfo arrayInfo)
        {
            BuildCopyToVariableOrArray(program, compiler, context);
        }
        else
        {
            BuildCopyToArrayElement(arrayInfo, program, compiler, context);
        }
    }

    private void BuildCopyToVariableOrArray(ProgramCode program, ICompiler compiler,
        ISynchronizationContext context)
    {
        // Stops with a CompilerException before any step is emitted if the index does not resolve.
        var sourceVar = program.GetVariable(_tempVariableIndex)
                        ?? throw new CompilerException(Properties.Resources.VariableNotFound, ClassError.Error);
        // соблюдаем порядок входов блока "Копирование" (id=12):
        // 0 - LoadNum  разрешение обработки блока
        // 1 - Src      адрес переменной источника (u32)
        ConstantElement<int>.Create(FB.LoadConst_Int, sourceVar.Id).Build(program, compiler, context);
        Simulator.Methods.Blocks[FB.LoadConst_Int].Invoke(program, [sourceVar]);

        // The destination is resolved only after the source steps, matching the block's input
        // order.
        var destVarRes = _variableInfo.GetVariable(program);
        // соблюдаем порядок входов блока "Копирование"
        // 0 - Dst      устанавливает адрес переменной назначения (u32)
        // 1 - Store    запись переменной назначения
        ConstantElement<int>.Create(FB.GetLocalAddress, destVarRes.Id).Build(program, compiler, context);
        Simulator.Methods.Blocks[FB.GetLocalAddress].Invoke(program, [destVarRes]);
    }

    private void BuildCopyToArrayElement(ArrayElementVariableInfo variableInfo, ProgramCode program, ICompiler compiler,
        ISynchronizationContext context)
    {
        // запись индекса переменной массива
        ConstantElement<int>.Create(FB.LoadConst_Uint32, variableInfo.ElementIndex).Build(program, compiler, context);
        // The simulator gets the index as BitConverter bytes: an index of 3 gives 03 00 00 00 on a
        // little-endian host.
        Simulator.Methods.Blocks[FB.LoadConst_Uint32].Invoke(program, [BitConverter.GetBytes(variableInfo.ElementIndex)]);

        // The source is loaded after the element index, as the block's inputs require.
        var sourceVar = program.GetVariable(_tempVariableIndex)
                        ?? throw new CompilerException(Properties.Resources.VariableNotFound, ClassError.Error);
        // соблюдаем порядок входов блока "Копирование":
        // 0- LoadNum записывает массив (u32)
        // 1- Src  vадрес переменной источника (int)
        ConstantElement<int>.Create(FB.LoadConst_Int, sourceVar.Id).Build(program, compiler, context);
        Simulator.Methods.Blocks[FB.LoadConst_Int].Invoke(program, [sourceVar]);

        // The address loaded is the parent array's variable; the element is chosen by the index
        // loaded first.
        var destVarRes = variableInfo.Parent.GetVariable(program);
        // соблюдаем порядок входов блока "Копирование"
        // 0- Dst      загрузка адреса массива (int) 
        // 1- StoreNum  запись элементов массива (u32)
        ConstantElement<int>.Create(FB.LoadConst_Int_Arr, destVarRes.Id).Build(program, compiler, context);
        Simulator.Methods.Blocks[FB.LoadConst_Int_Arr].Invoke(program, [destVarRes]);
    }

    public override string ToString() => $"COPY from {_tempVariableIndex} to \"{_variableInfo}\"";

    /// <summary>
    /// The element has no outputs.
    /// </summary>
    protected override int GetOutputCount() => 0;
}
