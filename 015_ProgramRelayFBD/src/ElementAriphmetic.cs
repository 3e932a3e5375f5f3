/*
 * Wraps one two-input arithmetic function block whose kind, one of ADD0, SUB0, MUL0, DIV0 or MOD,
 * is carried in typeFB, so a single class serves all five operations. The director built by
 * CreateDirector gives two inputs and an output, all typed VariableType.None, and the public
 * constructor picks the descriptor text from typeFB. When the program is built, the block code for
 * typeFB is generated with the result of GetVariableTypeFromPorts, and then the block is added to
 * the program code.
 */
namespace ProgramRelayFBD;

using System;
using Nevron.GraphicsCore;
using Jalmenex.ProgrammableRelay;
using Simulator;
using Factories;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

/// <summary>
/// Элемент арифметической операции над двумя значениями: ADD, SUB, MUL, DIV, MOD.
/// </summary>
[Serializable]
public sealed class ElementAriphmetic : Element
{
    public ElementAriphmetic()
    {
    }

    public ElementAriphmetic(string title, FB typeFB)
        : base(title, CreateDirector(), new NPointF(), false, typeFB)
    {
        groupName = Properties.Resources.String111;
        // Any other block kind keeps the descriptor it already has.
        descriptor = typeFB switch
        {
            FB.ADD0 => Properties.Resources.String112,
            FB.SUB0 => Properties.Resources.String113,
            FB.MUL0 => Properties.Resources.String118,
            FB.DIV0 => Properties.Resources.String119,
            FB.MOD => Properties.Resources.String120,
            _ => descriptor
        };
        property = new PropertyElement(this);
    }

    private ElementAriphmetic(ElementSnapshot snapshot, ElementBaseDirector director) : base(snapshot, director)
    {
        groupName = Properties.Resources.String111;
        property = new PropertyElement(this, snapshot);
    }

    internal static ElementAriphmetic FromSnapshot(ElementSnapshot snapshot)
    {
        // The snapshot path sets no descriptor of its own: the private constructor restores only
        // the group and properties, and InitializeBySnapshot runs after the object exists.
        var element = new ElementAriphmetic(snapshot, CreateDirector());
        element.InitializeBySnapshot(snapshot);
        return element;
    }

    /// <inheritdoc />
    public override string ToString() => typeFB.ToString();

    /// <inheritdoc />
    protected override void BuildToProgram(ProgramCode program, Jalmenex.Compiling.ICompiler compiler,
        Jalmenex.Compiling.ISynchronizationContext context)
    {
        Methods.Blocks[typeFB].Invoke(program, GetVariableTypeFromPorts());
        program.AddFunctionalBlockToCode(typeFB);
    }

    /// <summary>
    /// Оба входа и выход принимают тип подключённых линий.
    /// </summary>
    private static SimpleFunctionsDirector CreateDirector()
    {
        var inputs = new Factories.ElementBuilders.InputDescription[]
        {
            new(string.Empty, VariableType.None, true, null, true),
            new(string.Empty, VariableType.None, true, null, true)
        };
        return new SimpleFunctionsDirector(ElementBuilder.Instance, inputs, Tuple.Create(string.Empty, VariableType.None), true);
    }
}
