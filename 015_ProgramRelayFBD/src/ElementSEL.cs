/*
 * Describes an element for the SEL function block, with a BOOL first input, two DINT inputs and a
 * DINT output. The title constructor always passes FB.SEL, and FromSnapshot builds the same layout
 * through CreateDirector before InitializeBySnapshot runs. Compiling invokes the Methods.Blocks
 * entry for typeFB and registers that block.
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

/// <summary>Класс для функционального блока SEL</summary>
[Serializable]
public sealed class ElementSEL : Element
{
    /// <inheritdoc />
    public ElementSEL()
    {
    }

    /// <summary>Конструктор</summary>
    /// <param name="title">Название элемента</param>
    public ElementSEL(string title) : base(title, CreateDirector(), new NPointF(), false, FB.SEL)
    {
        groupName = Properties.Resources.String114; // Сравнение
        // This descriptor is shared with ElementFSel.
        descriptor = Properties.Resources.String117;
        property = new PropertyElement(this);
    }

    private ElementSEL(ElementSnapshot snapshot, ElementBaseDirector director) : base(snapshot, director)
    {
        // The snapshot path leaves descriptor unassigned.
        groupName = Properties.Resources.String114; // Сравнение
        property = new PropertyElement(this, snapshot);
    }

    /// <summary>Инициализировать моделью</summary>
    /// <param name="snapshot">Моделb</param>
    internal static ElementSEL FromSnapshot(ElementSnapshot snapshot)
    {
        // The port layout comes from CreateDirector, not from the snapshot.
        var element = new ElementSEL(snapshot, CreateDirector());
        element.InitializeBySnapshot(snapshot);
        return element;
    }

    /// <inheritdoc />
    protected override void BuildToProgram(ProgramCode program, Jalmenex.Compiling.ICompiler compiler,
        Jalmenex.Compiling.ISynchronizationContext context)
    {
        Methods.Blocks[typeFB].Invoke(program, null);
        program.AddFunctionalBlockToCode(typeFB);
    }

    /// <summary>
    /// Создание строителя элемента.
    /// </summary>
    private static SimpleFunctionsDirector CreateDirector()
    {
        var vType = new Factories.ElementBuilders.InputDescription(string.Empty, VariableType.BOOL);
        var intType = new Factories.ElementBuilders.InputDescription(string.Empty, VariableType.DINT);
        // The same intType object is used for both the second and the third input.
        var inputs = new Factories.ElementBuilders.InputDescription[] { vType, intType, intType };
        // The output is DINT, the same type as the two data inputs.
        var result = new Tuple<string, VariableType>(string.Empty, VariableType.DINT);
        return new SimpleFunctionsDirector(ElementBuilder.Instance, inputs, result);
    }
}
