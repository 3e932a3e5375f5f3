/*
 * Describes a comparison element with two inputs and a BOOL output, whose block type comes from
 * the FB passed in. Both ways of creating it, from a title or through FromSnapshot, take their
 * input and output layout from CreateDirector. Compiling runs the Methods.Blocks entry for typeFB
 * and then registers that block type with the program. CheckCompatibility can fail only for the
 * NotEqual variant, when the device description lists no matching element.
 */
namespace ProgramRelayFBD;

using System;
using System.Collections.Generic;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using Jalmenex.General;
using Jalmenex.ProgrammableRelay;
using Jalmenex.Compiling;
using Simulator;
using Factories;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

/// <summary>
/// Элемент Компаратор.
/// </summary>
[Serializable]
public sealed class ElementCompare : Element, IExclusiveElement, IBuilderContract
{
    /// <inheritdoc />
    public ElementCompare()
    {
    }

    /// <summary>
    /// Создание элемента.
    /// </summary>
    /// <param name="title">Название элемента</param>
    /// <param name="typeFB">Тип УБП, который реализует элемент</param>
    public ElementCompare(string title, FB typeFB)
        : base(title, CreateDirector(typeFB), new NPointF(), false, typeFB)
    {
        groupName = Properties.Resources.String114; // "Сравнение";
        // Only Gant, Glt and NotEqual get their own descriptor; any other FB keeps the value
        // descriptor already holds.
        descriptor = typeFB switch
        {
            FB.Gant => Properties.Resources.String115,
            FB.Glt => Properties.Resources.String116,
            FB.NotEqual => Properties.Resources.String243,
            _ => descriptor
        };
        property = new PropertyElement(this);
    }

    /// <summary>
    /// The snapshot path sets groupName and builds property from the snapshot, but leaves
    /// descriptor unassigned.
    /// </summary>
    private ElementCompare(ElementSnapshot snapshot, ElementBaseDirector director)
        : base(snapshot, director)
    {
        groupName = Properties.Resources.String114; // "Сравнение";
        property = new PropertyElement(this, snapshot);
    }

    /// <summary>
    /// Создание элемента.
    /// </summary>
    /// <param name="snapshot">Снимок</param>
    /// <returns>ElementCompare.</returns>
    internal static ElementCompare FromSnapshot(ElementSnapshot snapshot)
    {
        // Building the director from snapshot.FbType means a restored NotEqual element gets REAL
        // inputs again, not DINT; InitializeBySnapshot runs only after construction has finished.
        var element = new ElementCompare(snapshot, CreateDirector(snapshot.FbType));
        element.InitializeBySnapshot(snapshot);
        return element;
    }

    /// <inheritdoc />
    protected override void BuildToProgram(ProgramCode program, Jalmenex.Compiling.ICompiler compiler,
        Jalmenex.Compiling.ISynchronizationContext context)
    {
        // The Methods.Blocks entry for this element's own typeFB is invoked with program and null,
        // and that block type is then added to the program code.
        Methods.Blocks[typeFB].Invoke(program, null);
        program.AddFunctionalBlockToCode(typeFB);
    }

    /// <inheritdoc />
    public bool CheckCompatibility(DeviceDescription description, out string? error)
    {
        error = null;

        // A null description counts as compatible, with error left null.
        if (description == null)
            return true;

        // Only NotEqual is checked; Gant, Glt and every other type always pass.
        if (TypeFB == FB.NotEqual)
        {
            // Equals here is this element's own Equals, tried against each item in listElements.
            if (description.listElements.Exists(item => Equals(item)))
                return true;
            
            // The message depends on whether the element has a Parent, and both variants are
            // formatted with Title.
            error = Parent != null
                ? string.Format(Properties.Resources.String324, Title)
                : string.Format(Properties.Resources.String325, Title);

            return false;
        }

        return true;
    }

    /// <inheritdoc />
    public object GetValueToBuilder(string nameProperty, IProgram program)
    {
        throw new Exception("The method or operation is not implemented.");
    }

    /// <summary>
    /// Gets the identifier FB.
    /// </summary>
    /// <value>The identifier FB.</value>
    public int IdFB => (int)typeFB;

    /// <inheritdoc />
    internal override string GetUrlHelp(IDictionary<string, string> helpPages)
    {
        // The lookup key is the full type name followed by the FB name in brackets, for example
        // "ProgramRelayFBD.ElementCompare[Glt]"; the method returns null when no page has that
        // key.
        return helpPages.TryGetValue(string.Format("{0}[{1}]", GetType().FullName, typeFB), out var uri) ? uri : null;
    }

    /// <summary>
    /// Создание строителя элемента.
    /// </summary>
    private static SimpleFunctionsDirector CreateDirector(FB fbType)
    {
        // NotEqual gets REAL inputs and every other type gets DINT inputs, while the output stays
        // BOOL either way.
        var isReal = fbType == FB.NotEqual;
        var product = new Factories.ElementBuilders.InputDescription(string.Empty, isReal ? VariableType.REAL : VariableType.DINT);
        var builder = new Factories.ElementBuilders.InputDescription(string.Empty,
            isReal ? VariableType.REAL : VariableType.DINT);
        // product and builder are the first and second inputs, in that order, and both have the
        // same type.
        var inputs = new Factories.ElementBuilders.InputDescription[] { product, builder };
        var result = new Tuple<string, VariableType>(string.Empty, VariableType.BOOL);
        return new SimpleFunctionsDirector(ElementBuilder.Instance, inputs, result);
    }
}
