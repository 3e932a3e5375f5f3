/*
 * Converts a value on one input of type Any into a BOOL output. New instances come only through
 * Create, which wraps the private constructor and calls Initialize, while FromSnapshot restores
 * existing ones. At compile time the data type of the line on the first input port decides which
 * blocks are emitted.
 */
namespace ProgramRelayFBD;

using System;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using Jalmenex.General;
using Jalmenex.ProgrammableRelay;
using Simulator;
using Factories;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

/// <summary>
/// Элемент преобразования в BOOL.
/// </summary>
[Serializable]
public sealed class ElementToBit : Element
{
    internal const string TitleToBool = "x→B";

    /// <inheritdoc />
    public ElementToBit()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ElementToBit" /> class.
    /// </summary>
    /// <param name="title">The title.</param>
    private ElementToBit(string title)
        : base(title, CreateDirector(), new NPointF(), false, FB.TO_BIT)
    {
        descriptor = Properties.Resources.String121;
        property = new PropertyElement(this);
    }

    /// <summary>
    /// This constructor sets only property from the snapshot, leaving groupName and descriptor
    /// untouched.
    /// </summary>
    private ElementToBit(ElementSnapshot snapshot, ElementBaseDirector director) : base(snapshot, director) => property = new PropertyElement(this, snapshot);

    /// <summary>
    /// Создает элемент
    /// </summary>
    internal static Element? Create(string title, NInteractivityStyle? interactionStyle = null)
    {
        // The title constructor is private, so Create is the only outside way to build a new
        // element; Initialize runs right after it, with interactionStyle possibly null.
        var ret = new ElementToBit(title);
        ret.Initialize(interactionStyle);
        return ret;
    }

    /// <summary>Инициализировать моделью</summary>
    /// <param name="snapshot">Модель</param>
    internal static ElementToBit FromSnapshot(ElementSnapshot snapshot)
    {
        var element = new ElementToBit(snapshot, CreateDirector());
        element.InitializeBySnapshot(snapshot);
        return element;
    }

    /// <inheritdoc />
    internal override string GetStyleName() => "WHITE";

    /// <inheritdoc />
    public override string ToString() => typeFB.ToString();

    /// <inheritdoc />
    protected override void BuildToProgram(ProgramCode program, Jalmenex.Compiling.ICompiler compiler,
        Jalmenex.Compiling.ISynchronizationContext context)
    {
        // Only the first input port matters, because every path through the loop body returns once
        // an input port is reached.
        foreach (PortConnection port in Ports)
        {
            if (port.TypePort != PortType.Input)
                continue;

            // SINT and DINT emit only ToBit, REAL emits TimeToBool and then ToBit, and any other
            // type emits nothing at all.
            switch (port.TypeLine.DataType)
            {
                case VariableType.SINT:
                case VariableType.DINT:
                    Methods.Blocks[FB.ToBit].Invoke(program, null);
                    program.AddFunctionalBlockToCode(FB.ToBit);
                    return;
                case VariableType.REAL:
                    Methods.Blocks[FB.TimeToBool].Invoke(program, null);
                    program.AddFunctionalBlockToCode(FB.TimeToBool);
                    // ToBit follows TimeToBool, so the REAL path always emits two blocks in this
                    // order.
                    Methods.Blocks[FB.ToBit].Invoke(program, null);
                    program.AddFunctionalBlockToCode(FB.ToBit);
                    break;
            }

            // After the switch, the method returns even when no case matched, so later input ports
            // are never examined.
            return;
        }
    }

    /// <summary>
    /// Создание строителя элемента.
    /// </summary>
    private static SimpleFunctionsDirector CreateDirector()
    {
        // There is a single input of type Any, created with isFloating set to true; the result is
        // always BOOL.
        var builders = new Factories.ElementBuilders.InputDescription[] { new(string.Empty, VariableType.Any, isFloating: true) };
        var result = new Tuple<string, VariableType>(string.Empty, VariableType.BOOL);
        return new SimpleFunctionsDirector(ElementBuilder.Instance, builders, result);
    }

}
