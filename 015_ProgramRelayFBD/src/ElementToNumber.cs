/*
 * Provides two type-conversion elements, REAL to DINT and DINT to REAL, built the same way. Each
 * has Create for a new element and FromSnapshot for a saved one. Both paths go through
 * CreateDirector, so the ports match, and both call Initialize or InitializeBySnapshot after the
 * constructor has set the property. At build time each element invokes the simulator method for
 * its fixed FB code and then emits that code.
 */
namespace ProgramRelayFBD;

using System;
using Nevron.GraphicsCore;
using Jalmenex.ProgrammableRelay;
using Simulator;
using Factories;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

/// <summary>
/// Элемент преобразования REAL в DINT; дробная часть отбрасывается.
/// </summary>
[Serializable]
public sealed class ElementToInt : Element
{
    public ElementToInt()
    {
    }

    private ElementToInt(ElementSnapshot snapshot, ElementBaseDirector director) : base(snapshot, director) => property = new PropertyElement(this, snapshot);

    private ElementToInt(string title) : base(title, CreateDirector(), new NPointF(), false, FB.TO_INT) => property = new PropertyElement(this);

    /// <summary>
    /// Новый элемент с обозначением title, готовый к размещению на схеме.
    /// </summary>
    internal static ElementToInt Create(string title)
    {
        // Initialize is called only after the private constructor has assigned the property.
        var element = new ElementToInt(title);
        element.Initialize();
        return element;
    }

    internal static ElementToInt FromSnapshot(ElementSnapshot snapshot)
    {
        // The ports come from CreateDirector rather than from the snapshot, and the snapshot is
        // copied into a new PropertyElement by the constructor.
        var element = new ElementToInt(snapshot, CreateDirector());
        element.InitializeBySnapshot(snapshot);
        return element;
    }

    /// <inheritdoc />
    public override string ToString() => typeFB.ToString();

    protected override void BuildToProgram(ProgramCode program, Jalmenex.Compiling.ICompiler compiler,
        Jalmenex.Compiling.ISynchronizationContext context)
    {
        // FB.TO_INT is written literally here, matching the code the constructor passes to the
        // base; the simulator call comes first, then the emitted code.
        Methods.Blocks[FB.TO_INT].Invoke(program, null);
        program.AddFunctionalBlockToCode(FB.TO_INT);
    }

    private static SimpleFunctionsDirector CreateDirector()
    {
        // The single input is REAL and the output is DINT, the reverse of ElementToFloat's
        // director.
        var inputs = new Factories.ElementBuilders.InputDescription[] { new(string.Empty, VariableType.REAL) };
        return new SimpleFunctionsDirector(ElementBuilder.Instance, inputs, Tuple.Create(string.Empty, VariableType.DINT));
    }
}

/// <summary>
/// Элемент преобразования DINT в REAL.
/// </summary>
[Serializable]
public sealed class ElementToFloat : Element
{
    public ElementToFloat()
    {
    }

    /// <summary>
    /// Restoring takes the ports from CreateDirector, not from the snapshot, and copies the
    /// snapshot into a new PropertyElement.
    /// </summary>
    private ElementToFloat(ElementSnapshot snapshot, ElementBaseDirector director) : base(snapshot, director) => property = new PropertyElement(this, snapshot);

    private ElementToFloat(string title) : base(title, CreateDirector(), new NPointF(), false, FB.TO_FLOAT) => property = new PropertyElement(this);

    /// <summary>
    /// Новый элемент с обозначением title, готовый к размещению на схеме.
    /// </summary>
    internal static ElementToFloat Create(string title)
    {
        var element = new ElementToFloat(title);
        element.Initialize();
        return element;
    }

    internal static ElementToFloat FromSnapshot(ElementSnapshot snapshot)
    {
        var element = new ElementToFloat(snapshot, CreateDirector());
        element.InitializeBySnapshot(snapshot);
        return element;
    }

    /// <inheritdoc />
    public override string ToString() => typeFB.ToString();

    protected override void BuildToProgram(ProgramCode program, Jalmenex.Compiling.ICompiler compiler,
        Jalmenex.Compiling.ISynchronizationContext context)
    {
        // The order matches ElementToInt: simulator method first, then the FB.TO_FLOAT code.
        Methods.Blocks[FB.TO_FLOAT].Invoke(program, null);
        program.AddFunctionalBlockToCode(FB.TO_FLOAT);
    }

    private static SimpleFunctionsDirector CreateDirector()
    {
        // One DINT input and a REAL output; together with ElementToInt, these give a conversion in
        // each direction between the two types.
        var inputs = new Factories.ElementBuilders.InputDescription[] { new(string.Empty, VariableType.DINT) };
        return new SimpleFunctionsDirector(ElementBuilder.Instance, inputs, Tuple.Create(string.Empty, VariableType.REAL));
    }
}
