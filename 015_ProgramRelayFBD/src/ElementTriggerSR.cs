/*
 * The diagram element for an SR trigger block, mirroring the RS element except for its
 * FB.TriggerSR type and descriptor. It can be created from a title and director or restored via
 * FromSnapshot, and both constructors set DefaultValue to 0.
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
    /// SR latch (set takes priority over reset).
    /// </summary>
    [Serializable]
    public class ElementTriggerSR : ElementBlock, IBuilderContract
    {
        public ElementTriggerSR() { }

        public ElementTriggerSR(string title, ElementBaseDirector buildDirector)
            : base(title, buildDirector, new NPointF(), false, FB.TriggerSR)
        {
            DefaultValue = 0;
            Descriptor = Resources.TriggerSR;
            groupName = Resources.GroupNameTrigger;
            property = new PropertyElement(this);
        }

        private ElementTriggerSR(ElementBlockSnapshot snapshot, ElementBaseDirector buildDirector)
            : base(snapshot, buildDirector)
        {
            // Set after the base constructor has applied the snapshot, and before FromSnapshot
            // calls InitializeBySnapshot.
            DefaultValue = 0;
            groupName = Resources.GroupNameTrigger;
            property = new PropertyElement(this, snapshot.ElementSnapshot);
        }

        internal static ElementTriggerSR FromSnapshot(ElementBlockSnapshot snapshot)
        {
            var element = new ElementTriggerSR(snapshot, FunctionalBlocksDirector.From<ElementTriggerSR>());
            element.InitializeBySnapshot(snapshot.ElementSnapshot);
            return element;
        }

        protected override void BuildToProgram(ProgramCode program, ICompiler compiler,
                                               ISynchronizationContext context)
        {
            var instance = program.GetBlockInstanceForElement(this, FB.TriggerSR);
            // The handler key is the FB.TriggerSR constant rather than TypeFB, so the instance's
            // own id is the only varying input.
            Methods.Blocks[FB.TriggerSR].Invoke(program, new object[] { instance.InstanceId });
            program.AddFunctionalBlockToCode(instance);
        }

        public object GetValueToBuilder(string nameProperty, IProgram program)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public int IdFB => (int)typeFB;
    }
}
