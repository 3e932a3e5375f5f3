/*
 * Defines three bit-level function elements that follow one pattern. A static CreateDirector fixes
 * typed inputs and an output, and the public constructor sets the group and descriptor text.
 * FromSnapshot rebuilds each element with a fresh director and then calls InitializeBySnapshot.
 * BuildToProgram generates the block code with no extra arguments and adds the block to the
 * program code. ElementEXTRACT and ElementPUTBIT work on DINT values with a bit number input N.
 * ElementDECODE32 serves both DC32 and CD32 but stores them as DECODE32 and DECODE32I, converting
 * back whenever the block is built or shown.
 */
namespace ProgramRelayFBD;

using System;
using Nevron.GraphicsCore;
using Jalmenex.ProgrammableRelay;
using Simulator;
using Factories;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

/// <summary>
/// Элемент выделения бита: на выходе бит первого входа с номером второго входа.
/// </summary>
[Serializable]
public sealed class ElementEXTRACT : Element
{
    public ElementEXTRACT()
    {
    }

    public ElementEXTRACT(string title)
        : base(title, CreateDirector(), new NPointF(), false, FB.EXTRACT)
    {
        // All three elements share the String153 group.
        groupName = Properties.Resources.String153;
        descriptor = Properties.Resources.String142;
        property = new PropertyElement(this);
    }

    private ElementEXTRACT(ElementSnapshot snapshot, ElementBaseDirector director) : base(snapshot, director)
    {
        groupName = Properties.Resources.String153;
        property = new PropertyElement(this, snapshot);
    }

    internal static ElementEXTRACT FromSnapshot(ElementSnapshot snapshot)
    {
        var element = new ElementEXTRACT(snapshot, CreateDirector());
        element.InitializeBySnapshot(snapshot);
        return element;
    }

    /// <inheritdoc />
    public override string ToString() => typeFB.ToString();

    protected override void BuildToProgram(ProgramCode program, Jalmenex.Compiling.ICompiler compiler,
        Jalmenex.Compiling.ISynchronizationContext context)
    {
        // The block code gets null instead of an argument list; unlike the timer blocks, no
        // instance or constant is emitted first.
        Methods.Blocks[FB.EXTRACT].Invoke(program, null);
        program.AddFunctionalBlockToCode(FB.EXTRACT);
    }

    private static SimpleFunctionsDirector CreateDirector()
    {
        // Inputs are an unnamed DINT value and the DINT bit number N, and the output is BOOL.
        var inputs = new Factories.ElementBuilders.InputDescription[]
        {
            new(string.Empty, VariableType.DINT),
            new("N", VariableType.DINT)
        };
        return new SimpleFunctionsDirector(ElementBuilder.Instance, inputs, Tuple.Create(string.Empty, VariableType.BOOL));
    }
}

/// <summary>
/// Элемент записи бита: в значение первого входа записывается бит второго входа на место с
/// номером третьего входа.
/// </summary>
[Serializable]
public sealed class ElementPUTBIT : Element
{
    public ElementPUTBIT()
    {
    }

    public ElementPUTBIT(string title)
        : base(title, CreateDirector(), new NPointF(), false, FB.PUTBIT)
    {
        groupName = Properties.Resources.String153;
        descriptor = Properties.Resources.String143;
        property = new PropertyElement(this);
    }

    private ElementPUTBIT(ElementSnapshot snapshot, ElementBaseDirector director) : base(snapshot, director)
    {
        groupName = Properties.Resources.String153;
        property = new PropertyElement(this, snapshot);
    }

    internal static ElementPUTBIT FromSnapshot(ElementSnapshot snapshot)
    {
        var element = new ElementPUTBIT(snapshot, CreateDirector());
        element.InitializeBySnapshot(snapshot);
        return element;
    }

    /// <inheritdoc />
    public override string ToString() => typeFB.ToString();

    protected override void BuildToProgram(ProgramCode program, Jalmenex.Compiling.ICompiler compiler,
        Jalmenex.Compiling.ISynchronizationContext context)
    {
        Methods.Blocks[FB.PUTBIT].Invoke(program, null);
        program.AddFunctionalBlockToCode(FB.PUTBIT);
    }

    private static SimpleFunctionsDirector CreateDirector()
    {
        // Inputs in order are the unnamed DINT value, the BOOL bit B and the DINT position N; the
        // output is the changed DINT.
        var inputs = new Factories.ElementBuilders.InputDescription[]
        {
            new(string.Empty, VariableType.DINT),
            new("B", VariableType.BOOL),
            new("N", VariableType.DINT)
        };
        return new SimpleFunctionsDirector(ElementBuilder.Instance, inputs, Tuple.Create(string.Empty, VariableType.DINT));
    }
}

/// <summary>
/// Шифратор и дешифратор: DC32 включает бит с номером входа, CD32 даёт номер старшего
/// включённого бита входа. Блок хранится как DECODE32 (DC32) или DECODE32I (CD32).
/// </summary>
[Serializable]
public sealed class ElementDECODE32 : Element
{
    public ElementDECODE32()
    {
    }

    /// <summary>
    /// Only CD32 is stored as DECODE32I. Any other kind given here, DC32 included, is stored as
    /// DECODE32 and gets the DC32 descriptor.
    /// </summary>
    public ElementDECODE32(string title, FB typeFB)
        : base(title, CreateDirector(), new NPointF(), false, typeFB == FB.CD32 ? FB.DECODE32I : FB.DECODE32)
    {
        groupName = Properties.Resources.String153;
        descriptor = typeFB == FB.CD32 ? Properties.Resources.String148 : Properties.Resources.String147;
        property = new PropertyElement(this);
    }

    private ElementDECODE32(ElementSnapshot snapshot, ElementBaseDirector director) : base(snapshot, director)
    {
        groupName = Properties.Resources.String153;
        property = new PropertyElement(this, snapshot);
    }

    internal static ElementDECODE32 FromSnapshot(ElementSnapshot snapshot)
    {
        // After loading, only the stored typeFB tells DC32 from CD32, because this path takes no
        // mode.
        var element = new ElementDECODE32(snapshot, CreateDirector());
        element.InitializeBySnapshot(snapshot);
        return element;
    }

    /// <inheritdoc />
    public override string ToString() => typeFB == FB.DECODE32I ? nameof(FB.CD32) : nameof(FB.DC32);

    protected override void BuildToProgram(ProgramCode program, Jalmenex.Compiling.ICompiler compiler,
        Jalmenex.Compiling.ISynchronizationContext context)
    {
        // The stored kind is mapped back to the block that is generated: DECODE32I builds CD32 and
        // anything else builds DC32. The same value goes to AddFunctionalBlockToCode.
        var block = typeFB == FB.DECODE32I ? FB.CD32 : FB.DC32;
        Methods.Blocks[block].Invoke(program, null);
        program.AddFunctionalBlockToCode(block);
    }

    private static SimpleFunctionsDirector CreateDirector()
    {
        // One DINT input and one DINT output serve both modes, so loading needs no mode-specific
        // director.
        var inputs = new Factories.ElementBuilders.InputDescription[] { new(string.Empty, VariableType.DINT) };
        return new SimpleFunctionsDirector(ElementBuilder.Instance, inputs, Tuple.Create(string.Empty, VariableType.DINT));
    }
}
