/*
 * Models the diagram element that shifts a DINT by a bit count, using one class for both
 * directions. The FB code given at construction picks the descriptor text and is also the
 * operation emitted at build time. New and restored elements both take their ports from
 * CreateDirector, so each gets the same two DINT inputs and one DINT output.
 */
namespace ProgramRelayFBD;

using System;
using Nevron.GraphicsCore;
using Jalmenex.ProgrammableRelay;
using Simulator;
using Factories;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

/// <summary>
/// Элемент сдвига: значение первого входа сдвигается влево (SHL) или вправо (SHR) на число
/// разрядов второго входа.
/// </summary>
[Serializable]
public sealed class ElementSHIFT : Element
{
    public ElementSHIFT()
    {
    }

    public ElementSHIFT(string title, FB typeFB)
        : base(title, CreateDirector(), new NPointF(), false, typeFB)
    {
        groupName = Properties.Resources.String153;
        // Only FB.SHL and FB.ShiftLeft select String140; every other code passed here selects
        // String141.
        descriptor = typeFB is FB.SHL or FB.ShiftLeft ? Properties.Resources.String140 : Properties.Resources.String141;
        property = new PropertyElement(this);
    }

    private ElementSHIFT(ElementSnapshot snapshot, ElementBaseDirector director) : base(snapshot, director)
    {
        groupName = Properties.Resources.String153;
        property = new PropertyElement(this, snapshot);
    }

    internal static ElementSHIFT FromSnapshot(ElementSnapshot snapshot)
    {
        var element = new ElementSHIFT(snapshot, CreateDirector());
        element.InitializeBySnapshot(snapshot);
        return element;
    }

    /// <inheritdoc />
    public override string ToString() => typeFB.ToString();

    /// <summary>
    /// Значение и число разрядов уже в стеке; результат остаётся в стеке.
    /// </summary>
    protected override void BuildToProgram(ProgramCode program, Jalmenex.Compiling.ICompiler compiler,
        Jalmenex.Compiling.ISynchronizationContext context)
    {
        // The simulator method is invoked before the code is emitted, and both calls key on
        // typeFB, so the direction fixed at construction decides the operation.
        Methods.Blocks[typeFB].Invoke(program, null);
        program.AddFunctionalBlockToCode(typeFB);
    }

    private static SimpleFunctionsDirector CreateDirector()
    {
        // The array order is the port order: first the unnamed value input, then the count input
        // N.
        var inputs = new Factories.ElementBuilders.InputDescription[]
        {
            new(string.Empty, VariableType.DINT),
            new("N", VariableType.DINT)
        };
        return new SimpleFunctionsDirector(ElementBuilder.Instance, inputs, Tuple.Create(string.Empty, VariableType.DINT));
    }
}
