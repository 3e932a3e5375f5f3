/*
 * The diagram element for an RS trigger block, created from a title and director or restored
 * through FromSnapshot. Both constructors set DefaultValue to 0. When a program is built, the
 * element obtains a block instance, invokes the FB.TriggerRS handler with its id and adds the
 * instance to the code.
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
    /// RS latch (reset takes priority over set).
    /// </summary>
    [Serializable]
    public class ElementTriggerRS : ElementBlock, IBuilderContract
    {
        public ElementTriggerRS() { }

        public ElementTriggerRS(string title, ElementBaseDirector buildDirector)
            : base(title, buildDirector, new NPointF(), false, FB.TriggerRS)
        {
            DefaultValue = 0;
            Descriptor = Resources.TriggerRS;
            groupName = Resources.GroupNameTrigger;
            property = new PropertyElement(this);
        }

        private ElementTriggerRS(ElementBlockSnapshot snapshot, ElementBaseDirector buildDirector)
            : base(snapshot, buildDirector)
        {
            // This assignment runs after the base snapshot constructor, so it replaces any value
            // set there. InitializeBySnapshot, called from FromSnapshot, runs later still.
            DefaultValue = 0;
            groupName = Resources.GroupNameTrigger;
            property = new PropertyElement(this, snapshot.ElementSnapshot);
        }

        internal static ElementTriggerRS FromSnapshot(ElementBlockSnapshot snapshot)
        {
            var element = new ElementTriggerRS(snapshot, FunctionalBlocksDirector.From<ElementTriggerRS>());
            element.InitializeBySnapshot(snapshot.ElementSnapshot);
            return element;
        }

        protected override void BuildToProgram(ProgramCode program, ICompiler compiler,
                                               ISynchronizationContext context)
        {
            var instance = program.GetBlockInstanceForElement(this, FB.TriggerRS);
            // Unlike the edge triggers, the lookup uses the FB.TriggerRS constant, so every
            // instance reaches the same handler regardless of TypeFB.
            Methods.Blocks[FB.TriggerRS].Invoke(program, new object[] { instance.InstanceId });
            program.AddFunctionalBlockToCode(instance);
        }

        public object GetValueToBuilder(string nameProperty, IProgram program)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public int IdFB => (int)typeFB;
    }
}
