/*
 * Two edge-trigger diagram elements, one bound to FB.FBTR and one to FB.FBTF. Each is created
 * either from a title and build director or restored from an ElementBlockSnapshot. Restoring goes
 * through the static FromSnapshot, which runs the private snapshot constructor and then applies
 * InitializeBySnapshot to the new object. When a program is built, BuildToProgram gets a block
 * instance for the element and calls the handler registered in Methods.Blocks with that instance's
 * id. It then adds the instance to the program code.
 */
using System;
using Nevron.GraphicsCore;
using Jalmenex.ProgrammableRelay;
using Jalmenex.General;
using Jalmenex.Compiling;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Properties;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using Simulator;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Rising edge trigger.
    /// </summary>
    [Serializable]
    public class ElementRTRIG : ElementBlock, IBuilderContract
    {
        public ElementRTRIG() { }

        /// <summary>
        /// A new element starts at a default NPointF with false passed to the base. It is typed
        /// FB.FBTR and gets its descriptor, group name and a fresh PropertyElement here.
        /// </summary>
        public ElementRTRIG(string title, ElementBaseDirector buildDirector)
            : base(title, buildDirector, new NPointF(), false, FB.FBTR)
        {
            Descriptor = Resources.RTRIG;
            groupName = Resources.GroupNameTrigger;
            property = new PropertyElement(this);
        }

        /// <summary>
        /// Unlike the public constructor, this path sets no descriptor, and the PropertyElement is
        /// built from the snapshot's element data.
        /// </summary>
        private ElementRTRIG(ElementBlockSnapshot snapshot, ElementBaseDirector buildDirector)
            : base(snapshot, buildDirector)
        {
            groupName = Resources.GroupNameTrigger;
            property = new PropertyElement(this, snapshot.ElementSnapshot);
        }

        /// <summary>
        /// The snapshot constructor is private, so restoring must come through here. The director
        /// for this type is taken from FunctionalBlocksDirector, and saved state is applied only
        /// after construction finishes.
        /// </summary>
        internal static ElementRTRIG FromSnapshot(ElementBlockSnapshot snapshot)
        {
            var element = new ElementRTRIG(snapshot, FunctionalBlocksDirector.From<ElementRTRIG>());
            element.InitializeBySnapshot(snapshot.ElementSnapshot);
            return element;
        }

        protected override void BuildToProgram(ProgramCode program, ICompiler compiler,
                                               ISynchronizationContext context)
        {
            // The instance is requested for FB.FBTR, and only its InstanceId reaches the handler
            // below.
            var instance = program.GetBlockInstanceForElement(this, FB.FBTR);
            // The handler is looked up by the TypeFB property, not by a constant.
            Methods.Blocks[TypeFB].Invoke(program, new object[] { instance.InstanceId });
            // This runs after the handler call, so the instance is added only if the handler
            // returns without throwing.
            program.AddFunctionalBlockToCode(instance);
        }

        public object GetValueToBuilder(string nameProperty, IProgram program)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Exposes the typeFB field as its integer enum value.
        /// </summary>
        public int IdFB => (int)typeFB;
    }

    /// <summary>
    /// Falling edge trigger.
    /// </summary>
    [Serializable]
    public class ElementFTRIG : ElementBlock, IBuilderContract
    {
        public ElementFTRIG() { }

        /// <summary>
        /// Same setup as the rising-edge element, but typed FB.FBTF.
        /// </summary>
        public ElementFTRIG(string title, ElementBaseDirector buildDirector)
            : base(title, buildDirector, new NPointF(), false, FB.FBTF)
        {
            descriptor = Resources.FTRIG;
            groupName = Resources.GroupNameTrigger;
            property = new PropertyElement(this);
        }

        private ElementFTRIG(ElementBlockSnapshot snapshot, ElementBaseDirector buildDirector)
            : base(snapshot, buildDirector)
        {
            groupName = Resources.GroupNameTrigger;
            property = new PropertyElement(this, snapshot.ElementSnapshot);
        }

        internal static ElementFTRIG FromSnapshot(ElementBlockSnapshot snapshot)
        {
            var element = new ElementFTRIG(snapshot, FunctionalBlocksDirector.From<ElementFTRIG>());
            element.InitializeBySnapshot(snapshot.ElementSnapshot);
            return element;
        }

        protected override void BuildToProgram(ProgramCode program, ICompiler compiler,
                                               ISynchronizationContext context)
        {
            // Follows the same instance, handler, then add-to-code order as the rising-edge
            // element, with FB.FBTF.
            var instance = program.GetBlockInstanceForElement(this, FB.FBTF);
            Methods.Blocks[TypeFB].Invoke(program, new object[] { instance.InstanceId });
            program.AddFunctionalBlockToCode(instance);
        }

        public object GetValueToBuilder(string nameProperty, IProgram program)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public int IdFB => (int)typeFB;
    }
}
