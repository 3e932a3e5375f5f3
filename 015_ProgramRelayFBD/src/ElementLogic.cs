/*
 * Implements a diagram function-block element whose operation is picked by its FB value (EQR, NEQ,
 * XOR, GR8 and others). Every construction path builds the same kind of director: one untyped
 * (None) input pin per input and an untyped output. For simulation, BuildToProgram emits the
 * block's code into the program, adding an XOR8 block when an XOR runs on Bool lines.
 * SimulationOutput then takes the block's result off the stack, trims it to one bit for a Bool
 * output and posts it to the output shape on the context. Snapshots and OnDeserialized rebuild the
 * element from its port counts.
 */
using Nevron.Diagram;
using Nevron.GraphicsCore;
using Jalmenex.Compiling;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Functions;
using ProgramRelayFBD.DomainLayer.Simulation;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Factories.ElementBuilders;
using ProgramRelayFBD.Models;
using ProgramRelayFBD.Properties;
using Simulator;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

namespace ProgramRelayFBD
{
    [Serializable]
    public sealed class ElementLogic : Element
    {
        /// <summary>
        /// Stored so OnDeserialized can rebuild the director with the same number of input pins.
        /// </summary>
        private readonly int countInputs;
        private readonly int countOutputs;

        public ElementLogic()
        {
        }

        /// <summary>
        /// Each of the countInputs pins starts as VariableType.None, so countInputs = 2 yields two
        /// untyped inputs.
        /// </summary>
        public ElementLogic(
            string title,
            NPointF pointTopLeft,
            bool isInvertOutput,
            int countInputs,
            int countOutputs,
            object defaultValue,
            FB typeFB)
          : base(title, 
                CreateDirector(Enumerable.Select(Enumerable.Range(0, countInputs), _ => VariableType.None), VariableType.None), 
                pointTopLeft,
                isInvertOutput,
                typeFB)
        {

            this.countInputs = countInputs;
            this.countOutputs = countOutputs;
            this.defaultValue = defaultValue;
            groupName = Resources.String98;
            // Only these four FB values set a descriptor here; any other typeFB keeps whatever the
            // base constructor left.
            if (typeFB == FB.EQR)
                descriptor = Resources.String99 + " " + Resources.String10;
            else if (typeFB == FB.NEQ)
                descriptor = Resources.String99 + " " + Resources.String11;
            else if (typeFB == FB.XOR)
                descriptor = Resources.String99 + " " + Resources.String12;
            else if (typeFB == FB.GR8)
                descriptor = Resources.String99 + " " + Resources.String13;
            // Created last, after the fields above are set.
            property = new PropertyElement(this, (string)null);
        }

        private ElementLogic(
          ElementLogicSnapshot snapshot,
          ElementBaseDirector director)
          : base(snapshot.ElementSnapshot, director)
        {
            // The snapshot holds no counts, so they are recounted from the saved ports by
            // direction.
            countInputs = snapshot.ElementSnapshot.Ports.Count(item => item.TypePort == PortType.Input);
            countOutputs = snapshot.ElementSnapshot.Ports.Count(item => item.TypePort == PortType.Output);
            defaultValue = snapshot.PinDefaultValue;
            groupName = Resources.String98;
            property = new PropertyElement(this, snapshot.ElementSnapshot);
        }

        internal static ElementLogic FromSnapshot(
          ElementLogicSnapshot snapshot)
        {
            // The base constructor needs a director, so it is built before the instance, with one
            // None input per saved input port.
            ElementBaseDirector buildDirector = CreateDirector(Enumerable.Select(Enumerable.Range(0, snapshot.ElementSnapshot.Ports.Count(item => item.TypePort == PortType.Input)), _ => VariableType.None), VariableType.None);
            ElementLogic elementLogic = new ElementLogic(snapshot, buildDirector);
            // Restores the saved element state after construction, once the director is in place.
            elementLogic.InitializeBySnapshot(snapshot.ElementSnapshot, null);
            return elementLogic;
        }

        internal ElementLogicSnapshot CreateSnapshot() => 
            new ElementLogicSnapshot(this.CreateElementSnapshot(), this.defaultValue, this.typeFB);

        [OnDeserialized]
        [Obsolete]
        private void OnDeserialized(StreamingContext sc)
        {
            // Recreates the director after binary deserialization from the stored countInputs,
            // with the same None-typed pins as the constructors.
            this._buildDirector = CreateDirector(Enumerable.Select(Enumerable.Range(0, countInputs), _ => VariableType.None), VariableType.None);
        }

        /// <summary>
        /// Every pin gets an empty name and the same flag and null settings; only the variable type
        /// differs.
        /// </summary>
        private static IEnumerable<InputDescription> GetInputDescriptors(
          IEnumerable<VariableType> pinTypes) => 
            Enumerable.Select(pinTypes, item => new InputDescription(string.Empty, item, true, null, true));

        public override void SimulationOutput(
          ProgramCode program,
          Jalmenex.Compiling.ICompiler compiler,
          Jalmenex.Compiling.ISynchronizationContext context)
        {
            // The block's result sits on top of the stack; it is pushed back below so the stack
            // depth seen by later code stays the same.
            StackCell cell = program.Stack.Pop();
            if (this.OutputValueShapes.Count > 0)
            {
                ShapeValue outputValueShape = this.OutputValueShapes[0];
                // A Bool output keeps only bit 0 of the first four bytes, so 6 becomes 0 and 7
                // becomes 1. BitConverter.ToUInt32 throws if Value holds fewer than four bytes.
                if (outputValueShape.TypeValue == VariableType.Bool)
                    cell = new StackCell(BitConverter.GetBytes(BitConverter.ToUInt32(cell.Value, 0) & 1U), cell.ToString());
                // The bytes are captured in a local before posting, so the deferred update shows
                // this cell's value.
                byte[] b = cell.Value;
                context.Post(() =>
                {
                    outputValueShape.SetNewValue(b);
                    outputValueShape.Visible = true;
                });
            }
            program.Stack.PushCell(cell);
        }

        protected override void BuildToProgram(
          ProgramCode program,
          Jalmenex.Compiling.ICompiler compiler,
          Jalmenex.Compiling.ISynchronizationContext context)
        {
            // Emits the block's code for this FB value and records the block in the program.
            Simulator.Methods.Blocks[typeFB](program, null);
            program.AddFunctionalBlockToCode(typeFB);
            if (this.typeFB != FB.XOR)
                return;
            // Uses the line type of the first port, falling back to Bool when that child is not a
            // PortConnection. An XOR whose lines are Bool therefore also emits XOR8.
            var primitivePortDataType = (this.Ports.GetChildAt(0) as PortConnection)?.TypeLine ?? new PrimitivePortDataType(VariableType.Bool);
            if (primitivePortDataType.DataType != VariableType.Bool)
                return;
            Simulator.Methods.Blocks[FB.XOR8](program, null);
            program.AddFunctionalBlockToCode(FB.XOR8);
        }

        public override string ToString()
        {
            var t = GetType();
            return t.Name + " " + typeFB.ToString();
        }

        internal override string GetUrlHelp(IDictionary<string, string> helpPages)
        {
            // The lookup key is the full type name plus the FB value, e.g.
            // "ProgramRelayFBD.ElementLogic[XOR]". A null result means there is no page for this
            // block.
            string key = $"{this.GetType().FullName}[{this.typeFB}]";
            if (!helpPages.TryGetValue(key, out string value))
                return null;
            return value;
        }

        /// <summary>
        /// Shared by both constructors and OnDeserialized so all paths produce the same pin layout.
        /// </summary>
        private static ElementBaseDirector CreateDirector(
          IEnumerable<VariableType> inputPinTypes,
          VariableType outputPinType = VariableType.None)
        {
            IEnumerable<InputDescription> inputs = GetInputDescriptors(inputPinTypes);
            return new SimpleFunctionsDirector(ElementBuilder.Instance, 
                inputs, 
                Tuple.Create(string.Empty, outputPinType),
                true);
        }
    }
}
