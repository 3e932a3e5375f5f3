/*
 * Output terminal of the scheme, which can come from three places: an InOutDescription, a
 * snapshot, or legacy serialization. Each path sets the output index, the execution order and a
 * fresh output variable info. At build time the element pops the value left on the stack by the
 * element feeding its input and resolves the real output variable. It copies that value into
 * simulation, then emits the output block carrying the variable id. The variable info is the only
 * descriptor the element reports, and its context menu is empty.
 */
using Nevron.Diagram.WinForm;
using Nevron.GraphicsCore;
using Nevron.UI.WinForm.Controls;
using Jalmenex.Compiling;
using Jalmenex.Compiling.Export;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.SchemeModels;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Factories.ElementBuilders;
using ProgramRelayFBD.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;


namespace ProgramRelayFBD
{
    /// <summary>
    /// Элемент "Выходная клемма".
    /// </summary>
    [Serializable]
    public class ElementOutput : BaseElementOutput
    {
        /// <summary>
        /// Position among the outputs; the default execution order and the output variable are both
        /// derived from it.
        /// </summary>
        protected int indexOutput;

        internal int IndexOutput => indexOutput;

        /// <summary>
        /// Not serialized, so each creation path (Create, FromSnapshot, OnDeserialized) must build
        /// it again, or GetVariableDescriptor and BuildToProgram would see null.
        /// </summary>
        [NonSerialized]
        protected BaseVariableInfo _outputVariableInfo;

        public ElementOutput() { }

        protected ElementOutput(string title, string description, int indexOutput, NPointF pointTopLeft, ElementBaseDirector buildDirector, int orderExecution = -1)
            : base(title, buildDirector, pointTopLeft, false, FB.OutputFB)
        {
            this.indexOutput = indexOutput;
            descriptor = description ?? Properties.Resources.String64 + title;
            // A negative order means "use the default": index 0 gets order 1, index 4 gets order
            // 5.
            this.orderExecution = orderExecution < 0 ? indexOutput + 1 : orderExecution;
        }

        protected ElementOutput(int indexOutput, NPointF pointTopLeft, ElementBaseDirector buildDirector) :
            base(pointTopLeft, buildDirector, false, FB.OutputFB)
        {
            this.indexOutput = indexOutput;
            descriptor = Properties.Resources.String64 + title;
            orderExecution = indexOutput + 1;
        }

        protected ElementOutput(ElementOutputSnapshot snapshot, ElementBaseDirector buildDirector)
            : base(snapshot.ElementSnapshot, buildDirector)
        {
            // Set here directly because this path bypasses Create, which sets DefaultValue to 0
            // through the initializer.
            defaultValue = 0;
            indexOutput = snapshot.Index;
            orderExecution = snapshot.OrderExecution;
        }

        public static ElementOutput Create(InOutDescription outputDescription, int indexOutput, NPointF pointTopLeft, ElementBaseDirector buildDirector)
        {
            var output = new ElementOutput(outputDescription.Title, outputDescription.Description, indexOutput, pointTopLeft, buildDirector)
            {
                DefaultValue = 0
            };
            output.property = new PropertyElement(output);
            // Only a Float pin keeps Float; every other pin type is stored as Discret.
            output._outputVariableInfo = new OutputVariableInfo(indexOutput) { NameVariable = output.title, TypeVariable = outputDescription.PinType == VariableType.Float ? VariableType.Float : VariableType.Discret };
            output.Initialize();

            return output;
        }

        internal static ElementOutput FromSnapshot(ElementOutputSnapshot snapshot)
        {
            // Single throws unless the snapshot has exactly one input port. The data type of that
            // port's line drives both the director and the variable type.
            var type = snapshot.ElementSnapshot.Ports.Single(item => item.TypePort == PortType.Input).TypeLine.DataType;
            var director = new InputOutputDirector(Factories.ElementBuilder.Instance, ElementBlock.FontName, snapshot.ElementSnapshot.FontSize, type, null, mainShapeWidth: 10);

            var output = new ElementOutput(snapshot, director);
            output.property = new PropertyElement(output, snapshot.ElementSnapshot);
            output._outputVariableInfo = new OutputVariableInfo(snapshot.Index) { NameVariable = output.title, TypeVariable = type };
            output.InitializeBySnapshot(snapshot.ElementSnapshot);

            return output;
        }

        public ElementOutputSnapshot CreateSnapshot()
        {
            // Stores exactly what FromSnapshot reads back: element snapshot, index and execution
            // order.
            return new ElementOutputSnapshot(CreateElementSnapshot(), indexOutput, orderExecution);
        }

        [Obsolete]
        [OnDeserialized]
        private void OnDeserialized(StreamingContext sc)
        {
            OnDeserialized();
        }

        [Obsolete]
        protected virtual void OnDeserialized()
        {
            _outputVariableInfo = new OutputVariableInfo(indexOutput) { NameVariable = title, TypeVariable = GetVariableTypeFromPorts(Ports) };
        }

        public override IEnumerable<NCommand> GetContextMenuCommands(NDrawingView view, IContextMenuCommandFactory contextMenuCommandFactory)
        {
            // Yields no commands, so the output has an empty context menu.
            yield break;
        }

        protected override void BuildToProgram(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
        {
            // Consumes the cell pushed by the element wired to the input; that element must
            // already have been built or the stack has nothing to pop.
            var stackCell = program.Stack.Pop();
            var variableOutput = _outputVariableInfo.GetRealVariable(program);
            variableOutput.SetSimulationValue(stackCell.Value);
            // Emits this element's block type (OutputFB) with the output variable's id as an int
            // constant.
            ConstantElement<int>.Create(typeFB, variableOutput.Id).Build(program, compiler, context);
        }

        public override IEnumerable<IVariableDescriptor> GetVariableDescriptors()
        {
            yield return GetVariableDescriptor();
        }

        protected internal virtual IVariableDescriptor GetVariableDescriptor()
        {
            return _outputVariableInfo;
        }
    }
}
