/*
 * Describes an element for the FSEL function block, with a BOOL first input, two REAL inputs after
 * it and a REAL output. New elements and restored elements both get their layout from
 * CreateDirector, so the snapshot has no effect on ports. Compiling looks up typeFB in
 * Methods.Blocks and registers that block with the program.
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

/// <summary>Класс для функционального блока FSEL</summary>
[Serializable]
public sealed class ElementFSel : Element
{
    /// <inheritdoc />
    public ElementFSel()
    {
    }

    /// <summary>Создание элемента.</summary>
    /// <param name="title">Название элемента</param>
    /// <param name="typeFB">Тип УБП</param>
    public ElementFSel(string title, FB typeFB) : base(title, CreateDirector(), new NPointF(), false, typeFB)
    {
        groupName = Properties.Resources.String114; // Сравнение
        // The descriptor is fixed whatever typeFB is passed in, and it is the same resource that
        // ElementSEL uses.
        descriptor = Properties.Resources.String117;
        property = new PropertyElement(this);
    }

    private ElementFSel(ElementSnapshot snapshot, ElementBaseDirector director) : base(snapshot, director)
    {
        // Restoring from a snapshot sets groupName and property but not descriptor.
        groupName = Properties.Resources.String114; // Сравнение
        property = new PropertyElement(this, snapshot);
    }

    /// <summary>Инициализировать моделью</summary>
    /// <param name="snapshot">Модель</param>
    internal static ElementFSel FromSnapshot(ElementSnapshot snapshot)
    {
        // The director does not depend on the snapshot, so restored elements keep the same
        // three-input layout.
        var element = new ElementFSel(snapshot, CreateDirector());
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
        var intType = new Factories.ElementBuilders.InputDescription(string.Empty, VariableType.REAL);
        // The single intType object, which is a REAL input, fills both the second and the third
        // slot.
        var inputs = new Factories.ElementBuilders.InputDescription[] { vType, intType, intType };
        // The output is REAL, the same type as the second and third inputs.
        var result = new Tuple<string, VariableType>(string.Empty, VariableType.REAL);
        return new SimpleFunctionsDirector(ElementBuilder.Instance, inputs, result);
    }
}
