/*
 * Represents the DTrig functional block as a diagram element. It is either created new from
 * resource strings or restored from a saved snapshot. When compiled, it looks up the program's
 * block instance for itself, runs the simulator method registered for its block type with that
 * instance's id, and then adds the instance to the program code.
 */
namespace ProgramRelayFBD;

using System;

using Nevron.Diagram;
using Jalmenex.ProgrammableRelay;
using Jalmenex.Compiling;
using Jalmenex.General;

#region ElementDTRIG

/// <summary>
/// Элемент: ДТРИГ.
/// </summary>
[Serializable]
public sealed class ElementDTRIG : ElementBlock, IBuilderContract
{
    public ElementDTRIG() : base() { }

    /// <summary>
    /// A new element is placed at the origin with FB.DTrig as its block type. Its descriptor and
    /// group come from resources, and its property object starts with no source string.
    /// </summary>
    public ElementDTRIG(string title, Factories.ElementBaseDirector buildDirector)
        : base(title, buildDirector, new Nevron.GraphicsCore.NPointF(0, 0), false, FB.DTrig)
    {
        this.descriptor = Properties.Resources.String139;
        this.groupName = Properties.Resources.String101;
        this.property = new PropertyElement(this, (string)null);
    }

    #region Constructors

    /// <summary>
    /// The base constructor takes its state from the snapshot, so only the group name is set here
    /// and the descriptor is not assigned.
    /// </summary>
    private ElementDTRIG(DomainLayer.SchemeModels.Elements.ElementBlockSnapshot snapshot, Factories.ElementBaseDirector buildDirector)
        : base(snapshot, buildDirector)
    {
        this.groupName = Properties.Resources.String101;
        this.property = new PropertyElement(this, snapshot.ElementSnapshot);
    }

    /// <summary>
    /// The private constructor alone leaves the element uninitialized, so InitializeBySnapshot must
    /// run after it.
    /// </summary>
    internal static ElementDTRIG FromSnapshot(DomainLayer.SchemeModels.Elements.ElementBlockSnapshot snapshot)
    {
        var element = new ElementDTRIG(snapshot, Factories.FunctionalBlocksDirector.From<ElementDTRIG>());
        element.InitializeBySnapshot(snapshot.ElementSnapshot, null);
        return element;
    }

    #endregion

    #region Compile

    /// <summary>
    /// The instance is fetched first because its id is the argument to the simulator method chosen
    /// by TypeFB.
    /// </summary>
    protected override void BuildToProgram(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
    {
        var fbInstance = program.GetBlockInstanceForElement(this, FB.DTrig);

        var inputs = Simulator.Methods.Blocks[TypeFB];
        inputs.Invoke(program, new object[] { fbInstance.InstanceId });

        program.AddFunctionalBlockToCode(fbInstance);
    }

    #endregion

    #region IBuilderContract

    public object GetValueToBuilder(string nameProperty, IProgram program)
    {
        throw new Exception("The method or operation is not implemented.");
    }

    /// <summary>
    /// Exposes the block type as its integer value.
    /// </summary>
    public int IdFB => (int)base.typeFB;

    #endregion
}

#endregion
