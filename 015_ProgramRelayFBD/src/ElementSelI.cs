/*
 * Describes a selection element with two DINT inputs, a third input of type Any and an output of
 * type Any. Its director is built inline in the constructor rather than by a helper method.
 * Compiling invokes the Methods.Blocks entry for the typeFb passed in and registers that block.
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
public sealed class ElementSelI : Element
{
    /// <inheritdoc />
    public ElementSelI()
    {
    }

    /// <summary>Конструктор</summary>
    /// <param name="title">Название элемента</param>
    /// <param name="typeFb">Тип ФБ</param>
    public ElementSelI(string title, FB typeFb) : base(title, new SimpleFunctionsDirector(ElementBuilder.Instance, new[]
            {
                new Factories.ElementBuilders.InputDescription(string.Empty, VariableType.DINT),
                new Factories.ElementBuilders.InputDescription(string.Empty, VariableType.DINT),
                new Factories.ElementBuilders.InputDescription(string.Empty, VariableType.Any)
            }, new Tuple<string, VariableType>(string.Empty, VariableType.Any)), new NPointF(), false,
        typeFb)
    {
        // The group name is the same resource the other comparison elements use.
        groupName = Properties.Resources.String114; // Сравнение
        // The descriptor is fixed whatever typeFb is passed in.
        descriptor = Properties.Resources.String521;
        property = new PropertyElement(this);
    }

    /// <inheritdoc />
    protected override void BuildToProgram(ProgramCode program, Jalmenex.Compiling.ICompiler compiler,
        Jalmenex.Compiling.ISynchronizationContext context)
    {
        // The block chosen here follows the typeFb given to the constructor, not a fixed value.
        Methods.Blocks[typeFB].Invoke(program, null);
        program.AddFunctionalBlockToCode(typeFB);
    }
}
